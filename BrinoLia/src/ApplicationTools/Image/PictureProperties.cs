using System;

namespace BrinoLia.ApplicationTools.Image
{
	/// <summary>
	/// The EXIF properties of a picture file; the file stays open until Dispose.
	/// </summary>
	public class PictureProperties : IDisposable
	{
		private System.Drawing.Image m_Image;

		public PictureProperties(string i_path)
		{
			m_Image = System.Drawing.Image.FromFile(i_path);
		}

		/// <summary>
		/// Throws when the picture has no such tag.
		/// </summary>
		public ImageProperty GetProperty(ImageProperty.ImagePropsIds i_id)
		{
			return new ImageProperty(i_id, m_Image.GetPropertyItem((int)i_id));
		}

		public void Dispose()
		{
			m_Image.Dispose();
		}
	}
}
