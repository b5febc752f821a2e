namespace Transparent.Orchestration
{
	using System.Diagnostics;
	using System.Text;
	using System.Xml.Linq;

	/// <summary>
	/// A model that keeps a log: Logger collects the entries, Log is their text.
	/// </summary>
	public interface ITransparentModel
	{
		StringBuilder Logger { get; set; }

		string Log { get; }

		TraceLevel TraceLevel { get; set; }
	}

	/// <summary>
	/// Keeps the log of the model that owns it. Entries are XML elements, so a log put inside
	/// one root element is a well-formed document.
	/// </summary>
	public class Processor : ITransparentModel
	{
		private StringBuilder _logger;
		private TraceLevel _traceLevel;
		private readonly bool _debug;

		/// <param name="owner">The model whose log this is.</param>
		/// <param name="debug">Writes every entry, whatever its level.</param>
		public Processor( object owner, StringBuilder logger, bool debug, TraceLevel traceLevel )
		{
			_logger = logger;
			_debug = debug;
			_traceLevel = traceLevel;
		}

		public StringBuilder Logger
		{
			get { return _logger; }
			set { _logger = value; }
		}

		public string Log
		{
			get { return _logger.ToString(); }
		}

		public TraceLevel TraceLevel
		{
			get { return _traceLevel; }
			set { _traceLevel = value; }
		}

		/// <summary>
		/// Appends the element &lt;element level=".." name="value" ..&gt;text&lt;/element&gt; when
		/// debugging, or when the level is not Off and within TraceLevel. Attributes come as
		/// name, value pairs; text and values are escaped, and a business object is written by its
		/// Display.
		/// </summary>
		public void Write( TraceLevel level, string element, object text, params object[] attributes )
		{
			if ( !_debug && ( level == TraceLevel.Off || level > _traceLevel ) )
			{
				return;
			}

			XElement entry = new XElement( element, new XAttribute( "level", level ), ToText( text ) );
			for ( int i = 0; i + 1 < attributes.Length; i += 2 )
			{
				entry.SetAttributeValue( ( string ) attributes[ i ], ToText( attributes[ i + 1 ] ) );
			}

			_logger.Append( entry.ToString( SaveOptions.DisableFormatting ) );
		}

		private static string ToText( object value )
		{
			return ( value as IBusinessObject )?.Display ?? System.Convert.ToString( value );
		}
	}
}
