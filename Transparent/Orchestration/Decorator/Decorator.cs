namespace Transparent.Orchestration.Decorator
{
	using System.Diagnostics;
	using System.Text;

	using Transparent.Orchestration.Mappings;

	/// <summary>
	/// A debug processor, owned by the source of a transform: it writes every entry.
	/// </summary>
	public class ProcessorDebug_Transform : Processor
	{
		public ProcessorDebug_Transform( object source ) : base( source, new StringBuilder(), true, TraceLevel.Verbose ) { }
	}

	/// <summary>
	/// Wraps each transform call in entries of its processor, which the transform traces through.
	/// </summary>
	public class DecoratorTransform_Property2Property
	{
		private readonly ProcessorDebug_Transform _processor;

		public DecoratorTransform_Property2Property( ProcessorDebug_Transform processor )
		{
			_processor = processor;
		}

		public ProcessorDebug_Transform Processor
		{
			get { return _processor; }
		}

		public void Execute( Transform_ObjectProperty2ObjectProperty transform, object source, object target, bool overwrite )
		{
			_processor.Write( TraceLevel.Verbose, "BeginTransform", null, "transform", transform.GetType().Name, "source", source, "target", target );
			transform.Execute( source, target, overwrite, _processor );
			_processor.Write( TraceLevel.Verbose, "EndTransform", null, "transform", transform.GetType().Name, "source", source, "target", target );
		}
	}
}
