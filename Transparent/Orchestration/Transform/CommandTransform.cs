namespace Transparent.Orchestration.Transform
{
	using System.Diagnostics;
	using System.Text;

	using Transparent.Orchestration.Decorator;
	using Transparent.Orchestration.Mappings;

	/// <summary>
	/// A transform run as a command; its log is the tracker it was given.
	/// </summary>
	public abstract class CommandTransform : ITransparentModel
	{
		protected Processor _processor;

		protected CommandTransform( StringBuilder tracker, TraceLevel traceLevel )
		{
			_processor = new Processor( this, tracker, false, traceLevel );
		}

		public abstract void Execute();

		public StringBuilder Logger { get { return _processor.Logger; } set { _processor.Logger = value; } }

		public string Log { get { return _processor.Log; } }

		public TraceLevel TraceLevel { get { return _processor.TraceLevel; } set { _processor.TraceLevel = value; } }
	}

	/// <summary>
	/// Copies the source into the target through the source type's object-to-object mappings.
	/// </summary>
	public class CommandTransform_Property2Property : CommandTransform
	{
		private readonly object _source;
		private readonly object _target;
		private readonly bool _overwrite;
		private readonly DecoratorTransform_Property2Property _decorator;

		public CommandTransform_Property2Property( object source, object target, bool overwrite, StringBuilder tracker, DecoratorTransform_Property2Property decorator, TraceLevel traceLevel )
			: base( tracker, traceLevel )
		{
			_source = source;
			_target = target;
			_overwrite = overwrite;
			_decorator = decorator;
			// The decorator's entries and the transform's go to this command's log.
			_decorator.Processor.Logger = tracker;
		}

		public override void Execute()
		{
			foreach ( MappingStringAttribute mapping in MappingStringAttribute.GetMappings( _source.GetType() ) )
			{
				if ( mapping.Context == typeof( Context_Object2Object ) )
				{
					_decorator.Execute( mapping.CreateTransform(), _source, _target, _overwrite );
				}
			}
		}
	}
}
