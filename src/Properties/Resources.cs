/*
 * Serves the add-in's images from PNG files embedded in the assembly. Each property passes its own
 * name to Image, which looks up DrareNex.Resources.<name>.png.
 */
using System.Drawing;

namespace DrareNex.Properties
{
	// The add-in's images, embedded from Resources\*.png (blank placeholders).
	internal static class Resources
	{
		static Bitmap Image(string name)
		{
			// Decodes a new Bitmap on every call, so each property read gives the caller its own
			// object. A name with no matching resource makes GetManifestResourceStream return
			// null, and the Bitmap constructor then throws.
			return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("DrareNex.Resources." + name + ".png"));
		}

		/// <summary>
		/// Each property name must match its embedded file name exactly for the lookup to find it,
		/// e.g. Icon_About reads DrareNex.Resources.Icon_About.png.
		/// </summary>
		internal static Bitmap Icon_cloud_open { get { return Image("Icon_cloud_open"); } }
		internal static Bitmap Icon_cloud_upload { get { return Image("Icon_cloud_upload"); } }
		internal static Bitmap Icon_Lecture_Library { get { return Image("Icon_Lecture_Library"); } }
		internal static Bitmap Icon_Material_Library { get { return Image("Icon_Material_Library"); } }
		internal static Bitmap Icon_Search_Google { get { return Image("Icon_Search_Google"); } }
		internal static Bitmap Icon_Search_Youtube { get { return Image("Icon_Search_Youtube"); } }
		internal static Bitmap Icon_Embed_Flash { get { return Image("Icon_Embed_Flash"); } }
		internal static Bitmap Icon_Embed_ViOLET { get { return Image("Icon_Embed_ViOLET"); } }
		internal static Bitmap Icon_Add_Question { get { return Image("Icon_Add_Question"); } }
		internal static Bitmap Icon_Add_MindMap { get { return Image("Icon_Add_MindMap"); } }
		internal static Bitmap Icon_Export_ViOLET { get { return Image("Icon_Export_ViOLET"); } }
		internal static Bitmap Icon_Export_Scorm { get { return Image("Icon_Export_Scorm"); } }
		internal static Bitmap Icon_Update { get { return Image("Icon_Update"); } }
		internal static Bitmap Icon_UniKey { get { return Image("Icon_UniKey"); } }
		internal static Bitmap Icon_TeamViewer { get { return Image("Icon_TeamViewer"); } }
		internal static Bitmap Icon_About { get { return Image("Icon_About"); } }
		internal static Bitmap Icon_AvatarMale { get { return Image("Icon_AvatarMale"); } }
		internal static Bitmap Icon_AvatarFemale { get { return Image("Icon_AvatarFemale"); } }
		internal static Bitmap Icon_Letter { get { return Image("Icon_Letter"); } }
	}
}
