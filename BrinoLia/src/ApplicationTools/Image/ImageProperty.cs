using System;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;

namespace BrinoLia.ApplicationTools.Image
{
	/// <summary>
	/// One EXIF tag of a picture as text: the XP tags are UTF-16LE, the dates "yyyy:MM:dd HH:mm:ss".
	/// </summary>
	public class ImageProperty
	{
		public enum ImagePropsIds
		{
			XPTitle = 0x9C9B,
			XPKeywords = 0x9C9E,
			DateTime = 0x0132,
			DateTaken = 0x9003
		}

		private string m_Value;

		internal ImageProperty(ImagePropsIds i_id, PropertyItem i_item)
		{
			Encoding encoding = (i_id == ImagePropsIds.XPTitle || i_id == ImagePropsIds.XPKeywords) ? Encoding.Unicode : Encoding.ASCII;
			m_Value = encoding.GetString(i_item.Value).TrimEnd('\0');
		}

		public string Value
		{
			get { return m_Value; }
		}

		public DateTime ToDateTime()
		{
			return DateTime.ParseExact(m_Value, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
