namespace Transparent.Controller
{
	using System.Collections;
	using System.Diagnostics;
	using System.Text;

	using Transparent.DataStore;
	using Transparent.Orchestration;

	/// <summary>
	/// Lets a view change a model, handed over with its view's index.
	/// </summary>
	public delegate void ModelSynchronizationHandler( ref object model, object view, int viewIndex );

	/// <summary>
	/// Runs the commands queued for the requested action on the models (the collection of
	/// objects is the model), after handing each model to each view.
	/// </summary>
	public class TransparentController : IAppCommand
	{
		private readonly Processor _processor;
		private readonly IList _models;

		public TransparentController( string requestedActionInContext, BusinessObjectCommands commands, IList models )
		{
			_processor = new Processor( this, new StringBuilder(), false, TraceLevel.Info );
			RequestedActionInContext = requestedActionInContext;
			AvailableCommands = commands;
			_models = models;
			_processor.Write( TraceLevel.Info, "Controller", null, "action", requestedActionInContext, "commands", commands.Count, "models", models == null ? 0 : models.Count );
		}

		public event ModelSynchronizationHandler OnModelSynchronize;

		public BusinessObjectCommands AvailableCommands { get; }

		public string RequestedActionInContext { get; set; }

		public object Model
		{
			get { return _models; }
		}

		public IList Views { get; set; }

		public StringBuilder Logger { get { return _processor.Logger; } set { _processor.Logger = value; } }

		public string Log { get { return _processor.Log; } }

		public TraceLevel TraceLevel { get { return _processor.TraceLevel; } set { _processor.TraceLevel = value; } }

		/// <summary>
		/// Queues under the requested action each command whose strategy's key is that action;
		/// reset first empties the pending and used commands of every strategy.
		/// </summary>
		public void Configure( bool reset )
		{
			foreach ( DataCommand_View command in AvailableCommands )
			{
				if ( reset )
				{
					command.Strategy.PendingCommands.Clear();
					command.Strategy.UsedCommands.Clear();
				}

				if ( command.Strategy.Key == RequestedActionInContext )
				{
					command.Strategy.PendingCommands[ RequestedActionInContext ] = command;
				}
			}
		}

		/// <summary>
		/// Hands each model to each view, storing back a model the handler replaced; then runs each
		/// pending command on each model of its strategy model's type and moves it to the used ones.
		/// </summary>
		public void Execute()
		{
			IList models = _models ?? new object[ 0 ];
			for ( int m = 0; m < models.Count; m++ )
			{
				for ( int v = 0; Views != null && v < Views.Count; v++ )
				{
					object model = models[ m ];
					OnModelSynchronize?.Invoke( ref model, Views[ v ], v );
					if ( !ReferenceEquals( model, models[ m ] ) )
					{
						models[ m ] = model;
					}

					_processor.Write( TraceLevel.Info, "Synchronize", model, "view", Views[ v ], "viewIndex", v );
				}
			}

			foreach ( DataCommand_View command in AvailableCommands )
			{
				IStrategy strategy = command.Strategy;
				IAppCommand pending;
				if ( !strategy.PendingCommands.TryGetValue( RequestedActionInContext, out pending ) || pending != command )
				{
					continue;
				}

				foreach ( object model in models )
				{
					if ( strategy.Model.GetType().IsInstanceOfType( model ) )
					{
						command.Model = model;
						command.Execute();
					}
				}

				_processor.Logger.Append( command.Log );
				strategy.PendingCommands.Remove( RequestedActionInContext );
				strategy.UsedCommands[ RequestedActionInContext ] = command;
			}
		}
	}
}
