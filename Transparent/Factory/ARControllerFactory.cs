namespace Transparent.Factory
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	using Transparent.ActiveRecordSupport;
	using Transparent.Controller;
	using Transparent.DataStore;
	using Transparent.Orchestration;

	/// <summary>
	/// Makes strategies and controllers from a specification.
	/// </summary>
	public class ARControllerFactory
	{
		private readonly ARControllerSpecification _specification;

		public ARControllerFactory( Type businessObjectType, ARControllerSpecification specification )
		{
			_specification = specification;
		}

		/// <summary>
		/// One strategy per model of the specification, under its action. Models and strategies
		/// share one usage context, the specification's or a new one, whose repository this is.
		/// </summary>
		public Dictionary<string, IStrategy> CreateStrategyRepository()
		{
			Dictionary<string, IStrategy> repository = new Dictionary<string, IStrategy>();
			IUsageContext usageContext = _specification.UsageContext ?? new UsageContext();
			usageContext.Repository = repository;
			foreach ( KeyValuePair<string, IBusinessObject> context in _specification.Models )
			{
				IStrategy strategy = new ARTransformStrategy( context.Value, usageContext );
				context.Value.UsageContext = usageContext;
				repository.Add( context.Key, strategy );
				usageContext.ActionInContext = context.Key;
				strategy.SetupTransform();
			}

			return repository;
		}

		/// <summary>
		/// A controller for the specification's first action with a view command per strategy,
		/// then one for the default strategy.
		/// </summary>
		public TransparentController CreateInstance( IList models )
		{
			BusinessObjectCommands commands = new BusinessObjectCommands();
			if ( _specification.Strategies != null )
			{
				foreach ( IStrategy strategy in _specification.Strategies.Values )
				{
					commands.Add( new DataCommand_View( strategy, true ) );
				}
			}

			if ( _specification.DefaultStrategy != null )
			{
				commands.Add( new DataCommand_View( _specification.DefaultStrategy, true ) );
			}

			return new TransparentController( _specification.AvailableActionsInContext()[ 0 ], commands, models );
		}

		public void Display( IAppCommand command )
		{
			Console.WriteLine( command.Log );
		}
	}
}
