namespace Transparent.ActiveRecordSupport
{
	using System.Collections;

	using Transparent.Controller;
	using Transparent.Factory;
	using Transparent.Orchestration;

	/// <summary>
	/// Makes and runs the controller that a specification describes.
	/// </summary>
	public class ARControllerProxy
	{
		private readonly ARControllerSpecification _specification;
		private readonly IList _views;
		private readonly bool _readOnly;

		public ARControllerProxy( ARControllerSpecification specification, IList views, bool readOnly )
		{
			_specification = specification;
			_views = views;
			_readOnly = readOnly;
			Factory = new ARControllerFactory( specification.ControlModel.GetType(), specification );
		}

		public ARControllerFactory Factory { get; }

		public TransparentController Controller { get; private set; }

		/// <summary>
		/// Makes the controller from the specification's models, with the views unless read-only,
		/// and queues its commands.
		/// </summary>
		public void Configure()
		{
			Controller = Factory.CreateInstance( new ArrayList( _specification.Models.Values ) );
			if ( !_readOnly )
			{
				Controller.Views = _views;
			}

			Controller.Configure( true );
		}

		public void Execute()
		{
			Controller.Execute();
		}
	}
}
