// Stand-in for Office's interop types: Microsoft.Office.Core (Office's shared enums, the ribbon
// interfaces and the file dialog), with only the members that DrareNex calls.
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
	public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoTriStateMixed = -2 }
	public enum MsoShapeType { msoAutoShape = 1, msoEmbeddedOLEObject = 7, msoLine = 9, msoOLEControlObject = 12, msoPicture = 13, msoPlaceholder = 14, msoMedia = 16, msoTextBox = 17 }
	public enum MsoAutoShapeType { msoShapeRectangle = 1, msoShapeRoundedRectangle = 5, msoShapeOval = 9 }
	public enum MsoArrowheadStyle { msoArrowheadNone = 1, msoArrowheadTriangle = 2 }
	public enum MsoLineStyle { msoLineStyleMixed = -2, msoLineSingle = 1 }
	public enum MsoLineDashStyle { msoLineDashStyleMixed = -2, msoLineSolid = 1 }
	public enum MsoPatternType { msoPatternMixed = -2 }
	public enum MsoGradientStyle { msoGradientMixed = -2 }
	public enum MsoTextureType { msoTextureTypeMixed = -2 }
	public enum MsoVerticalAnchor { msoAnchorTop = 1, msoAnchorMiddle = 3, msoAnchorBottom = 4 }
	public enum MsoFileDialogType { msoFileDialogSaveAs = 2 }

	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}

	public interface IRibbonUI
	{
		void InvalidateControl(string ControlID);
	}

	public interface IRibbonControl
	{
		string Id { get; }
		string Tag { get; }
	}

	public class FileDialogSelectedItems
	{
		internal string File;
		/// <summary>
		/// Index is ignored and every index gives the one chosen file, unlike Office, where an
		/// index past the selection fails.
		/// </summary>
		public string Item(int Index) { return File; }
	}

	// The Save As dialog: Show gives -1 on OK; Execute saves the active presentation there.
	public class FileDialog
	{
		readonly System.Action<string> saveAs;
		public string InitialFileName = "", Title = "";
		public FileDialogSelectedItems SelectedItems = new FileDialogSelectedItems();

		public FileDialog(System.Action<string> SaveAs) { saveAs = SaveAs; }

		public int Show()
		{
			// A WinForms SaveFileDialog stands in for Office's own dialog.
			var dlg = new SaveFileDialog { FileName = InitialFileName, Title = Title };
			if (dlg.ShowDialog() != DialogResult.OK) return 0;
			SelectedItems.File = dlg.FileName;
			return -1;
		}

		public void Execute() { saveAs(SelectedItems.File); }
	}
}
