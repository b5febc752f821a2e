namespace Transparent.Tools
{
	using System.IO;

	using Transparent.Orchestration;

	public class FileProcessor
	{
		/// <summary>
		/// Writes the model's log inside one Log element to "TypeName.xml" in the working
		/// directory, over any earlier run, and returns the file's full path.
		/// </summary>
		public static string SaveLogAsXml( ITransparentModel model )
		{
			string path = Path.GetFullPath( model.GetType().Name + ".xml" );
			File.WriteAllText( path, "<Log>" + model.Log + "</Log>" );
			return path;
		}
	}
}
