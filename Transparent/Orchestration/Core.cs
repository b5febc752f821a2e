namespace Transparent.Orchestration
{
	using System;
	using System.Collections.Generic;

	using Transparent.Orchestration.Mappings;

	/// <summary>
	/// The action a model is used for, and the strategy for each action.
	/// </summary>
	public interface IUsageContext
	{
		string ActionInContext { get; set; }

		Dictionary<string, IStrategy> Repository { get; set; }

		/// <summary>
		/// The repository's strategy for ActionInContext; null while either is unset or the
		/// action has no strategy.
		/// </summary>
		IStrategy Current { get; }
	}

	public class UsageContext : IUsageContext
	{
		public UsageContext()
		{
		}

		public UsageContext( Dictionary<string, IStrategy> repository )
		{
			Repository = repository;
		}

		public string ActionInContext { get; set; }

		public Dictionary<string, IStrategy> Repository { get; set; }

		public IStrategy Current
		{
			get
			{
				IStrategy strategy = null;
				if ( Repository != null && ActionInContext != null )
				{
					Repository.TryGetValue( ActionInContext, out strategy );
				}

				return strategy;
			}
		}
	}

	/// <summary>
	/// How a model is transformed and viewed for one action, with the commands queued for it
	/// and those already run.
	/// </summary>
	public interface IStrategy
	{
		string Key { get; }

		IBusinessObject Model { get; }

		IUsageContext UsageContext { get; }

		Transform_ObjectProperty2ObjectProperty Transform { get; }

		/// <summary>
		/// The object a view copies the model into; null when a view only traces the values.
		/// </summary>
		object View { get; }

		void SetupTransform();

		Dictionary<string, IAppCommand> PendingCommands { get; }

		Dictionary<string, IAppCommand> UsedCommands { get; }
	}

	public interface IBusinessObject
	{
		string Tag { get; set; }

		IUsageContext UsageContext { get; set; }

		bool AllowDataOperations { get; set; }

		/// <summary>
		/// One line naming the object: its tag and id.
		/// </summary>
		string Display { get; }

		object GetId();

		IBusinessObject Find( Type requestedType, object id );

		IBusinessObject DefaultInstance();
	}

	public interface IAppCommand : ITransparentModel
	{
		object Model { get; }

		void Execute();
	}

	public class BusinessObjectRepository : Dictionary<string, IBusinessObject>
	{
	}

	/// <summary>
	/// What a controller is made from: the models or contexts by action, the control model, the
	/// usage context, the default strategy and the actions available.
	/// </summary>
	public abstract class ARControllerSpecification
	{
		protected ARControllerSpecification()
		{
		}

		protected ARControllerSpecification( BusinessObjectRepository models, IBusinessObject controlModel )
		{
			Models = models;
			ControlModel = controlModel;
		}

		protected ARControllerSpecification( Dictionary<string, IBusinessObject> contexts, IUsageContext usageContext, IStrategy defaultStrategy )
		{
			Models = contexts;
			UsageContext = usageContext;
			DefaultStrategy = defaultStrategy;
		}

		public abstract string[] AvailableActionsInContext();

		public Dictionary<string, IStrategy> Strategies { get; set; }

		public Dictionary<string, IBusinessObject> Models { get; }

		public IBusinessObject ControlModel { get; }

		public IUsageContext UsageContext { get; }

		public IStrategy DefaultStrategy { get; }
	}
}
