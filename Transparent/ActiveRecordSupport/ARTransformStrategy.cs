namespace Transparent.ActiveRecordSupport
{
	using System.Collections.Generic;

	using Transparent.Orchestration;
	using Transparent.Orchestration.Mappings;

	/// <summary>
	/// Transforms a model through the mapping on its type for the usage context's action.
	/// </summary>
	public class ARTransformStrategy : IStrategy
	{
		public ARTransformStrategy( IBusinessObject model, IUsageContext usageContext ) : this( model, usageContext, null ) { }

		public ARTransformStrategy( IBusinessObject model, IUsageContext usageContext, object view )
		{
			Model = model;
			UsageContext = usageContext;
			View = view;
		}

		public string Key
		{
			get { return Internal_Key(); }
		}

		public IBusinessObject Model { get; }

		public IUsageContext UsageContext { get; }

		public object View { get; }

		public Transform_ObjectProperty2ObjectProperty Transform { get; private set; }

		public Dictionary<string, IAppCommand> PendingCommands { get; } = new Dictionary<string, IAppCommand>();

		public Dictionary<string, IAppCommand> UsedCommands { get; } = new Dictionary<string, IAppCommand>();

		/// <summary>
		/// The model's tag, unless a derived strategy knows better.
		/// </summary>
		protected virtual string Internal_Key()
		{
			return Model.Tag;
		}

		/// <summary>
		/// Builds the transform of the first mapping on the model's type for the action in
		/// context; none when no mapping matches.
		/// </summary>
		public void SetupTransform()
		{
			Transform = null;
			foreach ( MappingStringAttribute mapping in MappingStringAttribute.GetMappings( Model.GetType() ) )
			{
				if ( mapping.ActionInContext == UsageContext.ActionInContext )
				{
					Transform = mapping.CreateTransform();
					break;
				}
			}
		}
	}
}
