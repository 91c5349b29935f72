using System;
using Microsoft.Office.Interop.PowerPoint;

namespace DrareNex
{
	// The start that PowerPoint's add-in loader calls.
	public class ThisAddIn
	{
		public Application Application;

		public ThisAddIn(Application application)
		{
			Application = application;
		}

		public void ThisAddIn_Startup(object sender, EventArgs e)
		{
			Application.PresentationBeforeSave += Application_PresentationBeforeSave;
		}

		// A presentation opened from the personal space is saved to a local file instead.
		void Application_PresentationBeforeSave(Presentation Pres, ref bool Cancel)
		{
			if (RemoteData.GetFileId(Pres) == "") return;
			Cancel = true;
			RemoteData.SaveToLocal(Pres);
		}

		public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			return new VioletRibbon(this);
		}
	}
}
