/*
 * Page with no logic of its own: the constructor hooks Page_Init, which wires Page_Load, and each
 * load only writes a trace entry.
 */
using System;
using System.Web.UI;

using BrinoLia.Support;
using BrinoLia.Support.Diagnostics;


namespace FlashBack.Web
{
	public class UploadPictures : Page {
		public UploadPictures() {
			Page.Init += new System.EventHandler(Page_Init);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			ApplicationLog.WriteTrace("Upload pictures selected!");
		}

		private void Page_Init(object sender, System.EventArgs e) {
			InitializeComponent();
		}

		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
