using System;

namespace DrareNex
{
	[System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust"), 
	 System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public sealed partial class ConvertImage : System.Windows.Forms.AxHost
	{
		private ConvertImage() : 
				base(null)
		{
		}		
		
		public static stdole.IPictureDisp Convert(System.Drawing.Image image)
		{
			return (stdole.IPictureDisp)System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image);
		}
	}
}
