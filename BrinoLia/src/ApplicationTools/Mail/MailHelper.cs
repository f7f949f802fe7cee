using System;
using System.Collections;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;
using BrinoLia.Security;
using BrinoLia.Support.Diagnostics;

namespace BrinoLia.ApplicationTools.Mail
{
	/// <summary>
	/// Mails a template to each recipient, with its placeholders filled in: [ORIGINATOR_NAME],
	/// [SITE_URL], [USER_NAME] and [USER_PASSWORD]. The body comes from config/&lt;template&gt;.txt,
	/// the sender from flashBack/mail, the delivery from system.net/mailSettings.
	/// </summary>
	public class MailHelper
	{
		private string m_Subject = "";
		private string m_Body;
		private string m_OriginatorName;
		private string m_OriginatorEmail;
		private string m_SiteUrl;
		private SmtpDeliveryMethod m_Delivery;
		private string m_PickupDirectory;
		private ArrayList m_Recipients = new ArrayList();

		/// <summary>
		/// SendMail runs with no request, so all it needs is taken from the context here.
		/// </summary>
		public MailHelper(string i_templateName, HttpContext i_context)
		{
			NameValueCollection mailConfig = (NameValueCollection)ConfigurationSettings.GetConfig("flashBack/mail");
			m_OriginatorName = mailConfig["ORIGINATOR_NAME"];
			m_OriginatorEmail = mailConfig["ORIGINATOR_EMAIL"];
			m_SiteUrl = i_context.Request.Url.GetLeftPart(UriPartial.Authority) + i_context.Request.ApplicationPath;
			m_Body = File.ReadAllText(i_context.Server.MapPath("~/config/" + i_templateName + ".txt"));
			// Mono's SmtpClient reads only the network settings, so the delivery is applied here;
			// a relative pickup folder is taken from the site folder.
			SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
			m_Delivery = smtp.DeliveryMethod;
			m_PickupDirectory = Path.Combine(i_context.Request.PhysicalApplicationPath, smtp.SpecifiedPickupDirectory.PickupDirectoryLocation ?? "");
		}

		public string TemplateSubject
		{
			get { return m_Subject; }
			set { m_Subject = value; }
		}

		public string TemplateBody
		{
			get { return m_Body; }
			set { m_Body = value; }
		}

		public void AddRecipient(User i_user)
		{
			m_Recipients.Add(i_user);
		}

		/// <summary>
		/// A WaitCallback: one mail to each recipient; a failure is logged, never thrown.
		/// </summary>
		public void SendMail(object i_state)
		{
			SmtpClient client = new SmtpClient();
			client.DeliveryMethod = m_Delivery;
			client.PickupDirectoryLocation = m_PickupDirectory;
			foreach (User user in m_Recipients)
			{
				try
				{
					MailMessage mail = new MailMessage(new MailAddress(m_OriginatorEmail, m_OriginatorName), new MailAddress(user.Email));
					mail.Subject = Fill(m_Subject, user);
					mail.Body = Fill(m_Body, user);
					client.Send(mail);
					ApplicationLog.WriteTrace("Mail sent to " + user.Email);
				}
				catch (Exception ex)
				{
					ApplicationLog.WriteError("Unable to send mail to " + user.Email + ". Reason: " + ex.Message);
				}
			}
		}

		private string Fill(string i_text, User i_user)
		{
			return i_text.Replace("[ORIGINATOR_NAME]", m_OriginatorName).Replace("[SITE_URL]", m_SiteUrl)
				.Replace("[USER_NAME]", i_user.Name).Replace("[USER_PASSWORD]", i_user.Password);
		}
	}
}
