/*
 * Builds a test harness that runs a controller over sample business objects. Product, OrderDetail
 * and Order derive from TestBase, which turns on verbose tracing and data operations and can make
 * Find return a freshly built sample object instead of doing a lookup. TestProxy builds a
 * specification from a model repository and a Product control model, plus three Product views. It
 * creates the controller proxy, then sets the strategy repository and a usage context on the
 * control model, and only then configures, executes and displays it. TestStrategy derives its key
 * from the first action string whose second segment names the model's type.
 */
namespace Transparent.Test.Controller
{
	using System;
	using System.Diagnostics;
	using System.Collections;
	using System.Collections.Generic;

	using Transparent.Orchestration;
	using Transparent.Orchestration.Mappings;
    using Transparent.ActiveRecordSupport;

	// Control models

	public abstract class TestBase : ARBusinessObject
	{
		public TestBase( string tag ) : base( tag ) 
		{ 
			// Initialize is virtual and is called from the constructor, so a derived override runs
			// before the derived constructor's body.
			Initialize();
		}

		public TestBase( IUsageContext usageContext, string tag ) : base( usageContext, tag )
		{ 
			Initialize();
		}


		protected virtual void Initialize()
		{
			TraceLevel = TraceLevel.Verbose;
			AllowDataOperations = true;
		}

		protected override void ConfigureUsageContext()
		{
			base.ConfigureUsageContext();
			if ( _isInitialized )
			{
				if ( _enforceUsageContext )
				{
					if ( UsageContext.Current != null )
					{
					}
				}
			}
		}

		/// <summary>
		/// The reason this exists is so that there is 1 spot where
		/// you can override this function and return a singleton, if so desired,
		/// given the context that you are working on.
		/// </summary>
		public override IBusinessObject Find( Type requestedType, object id )
		{
			IBusinessObject businessObject = null;
			// When the default-instance flag is set, requestedType and id are ignored and each
			// call returns a new object from DefaultInstance rather than a stored one.
			if ( _useDefaultInstance )
			{
				businessObject = DefaultInstance();
			}
			else
			{
				businessObject = base.Find( requestedType, id );
			}

			return businessObject;
		}
	}

	/// <summary>
	/// The first mapping string follows the same "Action|Type" form as the model keys in
	/// CreateModels and the action lists further down.
	/// </summary>
	[MappingString( "Save|Product", null, "Name|Description|Cost", "Name|Description|Cost", typeof( Transform_ObjectProperty2ObjectProperty ), false )]
	[MappingString( "View|Product", null, "Name|Description|Cost", "Name|Description|Cost", typeof( Transform_ObjectProperty2ObjectProperty ), false )]
	public class Product : TestBase
	{
		protected string _name;
		protected string _description;
		protected double _cost;

		public Product( string tag ) : base( tag ) { }

		public Product( IUsageContext usageContext, string tag ) : base( usageContext, tag ) { }

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}
		
		public double Cost
		{
			get { return _cost; }
			set { _cost = value; }
		}

		/// <summary>
		/// Each call builds a separate Product with a new Guid id and fixed sample values. It
		/// copies this object's enforce flag and usage context, and logs a "LogView" command for
		/// the copy.
		/// </summary>
		public override IBusinessObject DefaultInstance()
		{
			Product product = new Product( Tag );
			product._enforceUsageContext = _enforceUsageContext;

			product._id_Guid = Guid.NewGuid();
			product.Name = "Wrench";
			product.Description = "Box End; Blue";
			product.Cost = 25;
			product.UsageContext = UsageContext;
			LogCommand( product.GetId(), "LogView", product );
			return product;
		}
	}

	[MappingString( "View|OrderDetail", null, "Name|Cost", "Name|Cost", typeof( Transform_ObjectProperty2ObjectProperty ), false )]
	public class OrderDetail : TestBase
	{
		protected string _name;
		protected Product _product;
		protected int _quantity;
		protected double _cost;

		public OrderDetail( string tag ) : base( tag ) { }

		public OrderDetail( IUsageContext usageContext, string tag ) : base( usageContext, tag ) { }
		
		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}
		
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		

		public Product Product
		{
			get { return _product; }
			set { _product = value; }
		}

		public double Cost
		{
			get { return _cost; }
			set { _cost = value; }
		}

		public override IBusinessObject DefaultInstance()
		{
			// Product and Quantity-related links are not set here, so the sample detail's Product
			// stays null.
			OrderDetail orderDetail = new OrderDetail( Tag );
			orderDetail._enforceUsageContext = _enforceUsageContext;

			orderDetail._id_Guid = Guid.NewGuid();
			orderDetail.Name = "12/16' Wrench";
			orderDetail.Cost = 25.6;
			orderDetail.Quantity = 1;
			orderDetail.UsageContext = UsageContext;
			LogCommand( orderDetail.GetId(), "LogView", orderDetail );
			return orderDetail;
		}
	}

	[MappingString( "View|Order", null, "Name", "Name", typeof( Transform_ObjectProperty2ObjectProperty ), false )]
	public class Order : TestBase
	{
		protected List<OrderDetail> _items;
		protected string _name;

		public Order( string tag ) : base( tag ) { }

		public Order( IUsageContext usageContext, string tag ) : base( usageContext, tag ) { }

		public List<OrderDetail> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public override IBusinessObject DefaultInstance()
		{
			// Items is not filled in, so the sample order's Items list stays null.
			Order order = new Order( Tag );
			order._enforceUsageContext = _enforceUsageContext;

			order._id_Guid = Guid.NewGuid();
			order.Name = "Delta Fix 213143";
			order.UsageContext = UsageContext;
			LogCommand( order.GetId(), "LogView", order );
			return order;
		}
	}

	public class TestHost_Controller
	{
		[STAThread]
		public static void Main()
		{
			TestProxy testProxy = new TestProxy();
			testProxy.Execute();
		}
	}
	
	public class TestProxy
	{
		public void Execute()
		{
			// The repository from CreateModels is keyed "Save|Product" and "Save|Order".
			TestSpecification controllerSpecification = new TestSpecification( CreateModels(), CreateControlModel() );
			IList views = CreateViews();

			ARControllerProxy controllerProxy = new ARControllerProxy( controllerSpecification, views, false );
			// Strategies come from the proxy's factory, so they can only be assigned after the
			// proxy exists. The usage context is then built from them, and both must be in place
			// before Configure runs.
			controllerSpecification.Strategies = controllerProxy.Factory.CreateStrategyRepository();
			controllerSpecification.ControlModel.UsageContext = new UsageContext( controllerSpecification.Strategies );
			controllerProxy.Configure();

			// The handler is attached after Configure and before Execute, so it is in place for
			// the run.
			controllerProxy.Controller.OnModelSynchronize += new Transparent.Controller.ModelSynchronizationHandler( Controller_OnModelSynchronize );
			controllerProxy.Execute();
			controllerProxy.Factory.Display( controllerProxy.Controller );
		}

		/// <summary>
		/// Only Product models are changed; other models pass through untouched and the ref model
		/// is never replaced. View index 0 copies the view's text into Description. Any other index
		/// appends the index to Name, so "Wrench" with index 2 becomes "Wrench2", and a second call
		/// gives "Wrench22".
		/// </summary>
		public static void Controller_OnModelSynchronize( ref object model, object view, int viewIndex )
		{
			Product testModel = model as Product;
			if ( testModel != null )
			{
				if ( viewIndex == 0 )
				{
					testModel.Description = view.ToString();
				}
				else
				{
					testModel.Name += viewIndex.ToString();
				}
			}
		}

		public static IBusinessObject CreateControlModel()
		{
			Product basePrototype = new Product( "Prototype" );
			// DefaultInstance copies the prototype's enforce flag into each object it builds, so
			// the returned control model inherits this setting.
			basePrototype.EnforceUsageContext = false;

			// The control model is a copy made by DefaultInstance, not the prototype itself. Cost
			// 200 replaces the sample value of 25.
			Product product = ( Product ) basePrototype.DefaultInstance();
			product.Description = "This is where it begins";
			product.Cost = 200.0D;
			return product;
		}

		public static IList CreateViews()
		{
			Product basePrototype = new Product( "Prototype" );
			basePrototype.EnforceUsageContext = false;

			Product productA = ( Product ) basePrototype.DefaultInstance();
			productA.Description = "View 1";
			Product productB = ( Product ) basePrototype.DefaultInstance();
			productB.Description = "View 2";
			Product productC = ( Product ) basePrototype.DefaultInstance();
			productC.Description = "View 3";
			IList views = new ArrayList();
			// Only the first view is retagged "Knife"; the other two keep the "Prototype" tag
			// inherited from the prototype.
			productA.Tag = "Knife";
			views.Add( productA );
			views.Add( productB );
			views.Add( productC );
			return views;
		}

		public static BusinessObjectRepository CreateModels()
		{
			string[] modelStrings = new string[] { "Save|Product", "Save|Order" };
			BusinessObjectRepository models = new BusinessObjectRepository();
			// Each model's tag is the same string as its repository key.
			models.Add( modelStrings[0], new Product( modelStrings[0] ) );
			models.Add( modelStrings[1], new Order( modelStrings[1] ) );
			return models;
		}
	}

	public class TestSpecification : ARControllerSpecification
	{
		public TestSpecification()
			: base()
		{
		}

		public TestSpecification( BusinessObjectRepository models, IBusinessObject controlModel ) : base( models, controlModel ) { }

		public TestSpecification( Dictionary<string, IBusinessObject> contexts, IUsageContext usageContext, IStrategy defaultStrategy ) : base( contexts, usageContext, defaultStrategy ) { }

		public override string[] AvailableActionsInContext()
		{
			// This list matches the one in TestStrategy.AvailableActionsInContext.
			string[] availableActions = new string[] { "Save|Product", "View|Order", "View|OrderDetail", "Update|OrderDetail", "Delete|OrderDetail", "Create|OrderDetail", "View|Product" };

			return availableActions;
		}
	}

	public class TestTransformCommand
	{
		public TestTransformCommand() { }
	}
		

	public class TestStrategy : ARTransformStrategy
	{
		public TestStrategy( IBusinessObject model, IUsageContext usageContext ) : base( model, usageContext ) 
		{
			// Wrapping a model in this strategy turns off its data operations, reversing the true
			// value that TestBase.Initialize set.
			model.AllowDataOperations = false;
		}

		public TestStrategy( IBusinessObject model, IUsageContext usageContext, object view ) : base( model, usageContext, view )
		{
			model.AllowDataOperations = false;
		}
		/// <summary>
		/// The key comes from a linear scan that returns the first entry whose part after '|'
		/// equals the model's class name. For an Order model this gives "View|Order". For a Product
		/// it gives "Save|Product", because that entry comes before "View|Product". Any other type
		/// yields "NO TAG DEFINED".
		/// </summary>
		protected override string Internal_Key()
		{
			string[] availableActions = AvailableActionsInContext();
			string tag = "NO TAG DEFINED";

			int i = 0;
			while ( i < availableActions.Length )
			{
				if ( availableActions[ i ].Split( '|' )[ 1 ].Equals( Model.GetType().Name ) )
				{
					tag = availableActions[ i ];
					break;
				}

				++i;
			}

			return tag;
		}

		/// <summary>
		/// A new array is built on each call, so callers cannot alter the list seen by later calls.
		/// </summary>
		public static string[] AvailableActionsInContext()
		{
			string[] availableActions = new string[] { "Save|Product", "View|Order", "View|OrderDetail", "Update|OrderDetail", "Delete|OrderDetail", "Create|OrderDetail", "View|Product" };

			return availableActions;
		}
	}
}
