namespace Transparent.DataStore
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;

	using Transparent.Orchestration;

	public class BusinessObjectCommands : List<DataCommand_View>
	{
	}

	/// <summary>
	/// Views a model through its strategy's transform, first reading it back from the store.
	/// </summary>
	public class DataCommand_View : IAppCommand
	{
		private readonly Processor _processor;
		private readonly bool _readFromStore;

		public DataCommand_View( IStrategy strategy, bool readFromStore )
		{
			_processor = new Processor( this, new StringBuilder(), false, TraceLevel.Info );
			_readFromStore = readFromStore;
			Strategy = strategy;
			Model = strategy.Model;
		}

		public IStrategy Strategy { get; }

		/// <summary>
		/// The model this command runs on: first the strategy's, then as the controller sets it.
		/// </summary>
		public object Model { get; set; }

		public StringBuilder Logger { get { return _processor.Logger; } set { _processor.Logger = value; } }

		public string Log { get { return _processor.Log; } }

		public TraceLevel TraceLevel { get { return _processor.TraceLevel; } set { _processor.TraceLevel = value; } }

		/// <summary>
		/// With readFromStore and data operations allowed, the model is taken back through Find;
		/// then its mapped properties are traced, and copied into the strategy's view if it has one.
		/// </summary>
		public void Execute()
		{
			IBusinessObject businessObject = Model as IBusinessObject;
			if ( _readFromStore && businessObject != null && businessObject.AllowDataOperations )
			{
				IBusinessObject found = businessObject.Find( businessObject.GetType(), businessObject.GetId() );
				if ( found == null )
				{
					_processor.Write( TraceLevel.Warning, "NotFound", businessObject.Display, "id", businessObject.GetId() );
					return;
				}

				Model = businessObject = found;
			}

			_processor.Write( TraceLevel.Info, "View", Model, "action", Strategy.Key );
			if ( Strategy.Transform != null )
			{
				Strategy.Transform.Execute( Model, Strategy.View, Strategy.Transform.Mapping.Overwrite, _processor );
			}
		}
	}
}
