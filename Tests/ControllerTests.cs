/*
 * Tests the controller layer with xUnit. Most tests run a program entry point under
 * ConsoleCapture, use Parse to wrap the printed log fragments in one Log root, and check the
 * elements and attributes of the result. The rest build products, strategies and usage contexts
 * directly, then check command queues, Find, usage-context enforcement, Current, and the nested
 * output of exploder navigation. Because the captured console is process-wide, these tests depend
 * on the assembly setting that turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Transparent.ActiveRecordSupport;
using Transparent.Controller;
using Transparent.DataStore;
using Transparent.Orchestration;
using Transparent.Test.Controller;
using Transparent.Tools;
using Xunit;

namespace Transparent.Tests
{
	public class ControllerTests
	{
		/// <summary>
		/// A log is a run of sibling elements with no single root, which XElement.Parse would
		/// reject, so it is wrapped in a Log element first; an empty log gives an empty Log.
		/// </summary>
		private static XElement Parse( string log )
		{
			return XElement.Parse( "<Log>" + log + "</Log>" );
		}

		/// <summary>
		/// Flattens each top-level Property element to "source=value" in document order, for
		/// example a Cost property holding 25 becomes "Cost=25".
		/// </summary>
		private static string[] Properties( XElement log )
		{
			return log.Elements( "Property" ).Select( p => ( string ) p.Attribute( "source" ) + "=" + p.Value ).ToArray();
		}

		[Fact]
		public void TestHostHandsTheModelsToTheViewsThenViewsTheProductReadBack()
		{
			XElement log = Parse( ConsoleCapture.Run( TestHost_Controller.Main ) );

			XElement created = log.Element( "Controller" );
			// Checks action, command count and model count together; here there are two commands
			// and two models, against one command and no models in the factory test.
			Assert.Equal( ( "Save|Product", "2", "2" ), ( ( string ) created.Attribute( "action" ), ( string ) created.Attribute( "commands" ), ( string ) created.Attribute( "models" ) ) );
			// Six entries means each of the two models (Product, then Order) went to each of three
			// views, which follows the controller's model-outer, view-inner loops. Only the first
			// space-separated word of the text and of the view attribute is compared, so anything
			// after it is ignored.
			Assert.Equal( new[] { "Save|Product Knife", "Save|Product Prototype", "Save|Product Prototype", "Save|Order Knife", "Save|Order Prototype", "Save|Order Prototype" },
				log.Elements( "Synchronize" ).Select( s => s.Value.Split( ' ' )[ 0 ] + " " + ( ( string ) s.Attribute( "view" ) ).Split( ' ' )[ 0 ] ) );
			// Element returns the first View entry only.
			Assert.Equal( "Save|Product", ( string ) log.Element( "View" ).Attribute( "action" ) );
			Assert.Equal( new[] { "Name=Wrench", "Description=Box End; Blue", "Cost=25" }, Properties( log ) );
		}

		[Fact]
		public void TestFactoryMakesAControllerFromTheDefaultStrategyAlone()
		{
			// The models count is written as 0 when the list is null or empty.
			XElement created = Parse( ConsoleCapture.Run( TestFactory.Main ) ).Element( "Controller" );

			Assert.Equal( ( "Save|Product", "1", "0" ), ( ( string ) created.Attribute( "action" ), ( string ) created.Attribute( "commands" ), ( string ) created.Attribute( "models" ) ) );
		}

		[Fact]
		public void Main2SavesTheActivityOfViewingTheProductFoundByItsId()
		{
			// Main2 leaves its log in TransparentController.xml, which is read back from the
			// working directory.
			TestApp.Main2();

			XElement log = XElement.Load( "TransparentController.xml" );
			XElement item = log.Element( "AvailableCommands" ).Element( "Item" );
			Assert.Equal( ( "Save|Product", "Save|Product" ), ( ( string ) item.Attribute( "key" ), ( string ) item.Attribute( "modelTag" ) ) );
			// Single fails unless exactly one Activity was saved.
			XElement activity = log.Elements( "Activity" ).Single();
			// Display formats as "Tag [Guid]", so the product tagged Me shows as "Me [".
			Assert.StartsWith( "Me [", activity.Element( "View" ).Value );
			Assert.Contains( "Description=My Hat", Properties( activity ) );
			// The child order is checked exactly, including both Ticks entries.
			Assert.Equal( new[] { "View", "Property", "Property", "Property", "RequestedActionInContext", "Model", "Ticks", "Ticks", "ExecutionTime" }, activity.Elements().Select( e => e.Name.LocalName ) );

			TransparentController controller = ( TransparentController ) TestApp.PerformControllerTest();
			StringBuilder state = new StringBuilder();
			TestApp.ActivityMessage( controller, "State", "Final", ref state );
			// The 36 hex digits and hyphens match the default Guid format that Display writes
			// inside the brackets.
			Assert.Matches( "^<State><Command set='Used' state='Final'>Me \\[[-0-9a-f]{36}\\]</Command></State>$", state.ToString() );
		}

		[Fact]
		public void ConfigureQueuesOnlyTheRequestedActionAndResetEmptiesTheQueues()
		{
			IUsageContext usageContext = new UsageContext();
			ARTransformStrategy productStrategy = new ARTransformStrategy( new Product( usageContext, "Save|Product" ), usageContext );
			ARTransformStrategy orderStrategy = new ARTransformStrategy( new Order( usageContext, "Save|Order" ), usageContext );
			// With null models, Execute runs over an empty list, but queued commands still move
			// from pending to used.
			TransparentController controller = new TransparentController( "Save|Product", new BusinessObjectCommands { new DataCommand_View( productStrategy, false ), new DataCommand_View( orderStrategy, false ) }, null );

			// The reset clears both strategies' queues; only the command whose strategy Key (its
			// model's Tag) equals "Save|Product" is queued.
			controller.Configure( true );
			Assert.Equal( ( 1, 0 ), ( productStrategy.PendingCommands.Count, orderStrategy.PendingCommands.Count ) );
			controller.Execute();
			Assert.Equal( ( 0, 1 ), ( productStrategy.PendingCommands.Count, productStrategy.UsedCommands.Count ) );

			// The reset also clears the product's used entry, and the order command is queued
			// instead.
			controller.RequestedActionInContext = "Save|Order";
			controller.Configure( true );
			Assert.Equal( ( 0, 0, 1 ), ( productStrategy.PendingCommands.Count, productStrategy.UsedCommands.Count, orderStrategy.PendingCommands.Count ) );
		}

		[Fact]
		public void FindGivesADefaultInstanceOrTheObjectWithThatIdAndAViewLogsAMissOne()
		{
			Product me = new Product( new UsageContext(), "Me" );
			// Setting Id_GUID records the product in the shared store that Find reads.
			me.Id_GUID = Guid.NewGuid();

			// While UseDefaultInstance is on, Find returns a different object: a Wrench keeping
			// the tag Me but with another id.
			Product found = ( Product ) me.Find( typeof( Product ), me.GetId() );
			Assert.Equal( ( "Wrench", "Me" ), ( found.Name, found.Tag ) );
			Assert.NotEqual( me.GetId(), found.GetId() );

			// With the default instance off, the stored object itself is returned; asking for
			// Order gives null because the type check fails.
			me.UseDefaultInstance = false;
			Assert.Same( me, me.Find( typeof( Product ), me.GetId() ) );
			Assert.Null( me.Find( typeof( Order ), me.GetId() ) );

			// This product is never given an Id_GUID, so the setter never stores it.
			Product unsaved = new Product( new UsageContext(), "Unsaved" ) { UseDefaultInstance = false };
			DataCommand_View view = new DataCommand_View( new ARTransformStrategy( unsaved, unsaved.UsageContext ), true );
			view.Execute();
			// The log holds only NotFound, so the view returned before writing its View entry or
			// running the transform.
			Assert.Equal( "NotFound", Parse( view.Log ).Elements().Single().Name.LocalName );
		}

		[Fact]
		public void AnEnforcedUsageContextMayNotBeSetToNull()
		{
			Product product = new Product( new UsageContext(), "Enforced" );
			// Enforcement is on by default and the constructor has finished, so setting null
			// throws.
			Assert.Throws<ArgumentNullException>( () => product.UsageContext = null );

			product.EnforceUsageContext = false;
			product.UsageContext = null;
			Assert.Null( product.UsageContext );
		}

		[Fact]
		public void CurrentIsTheStrategyOfTheActionInContextOnly()
		{
			// Current is null until ActionInContext names a key of the repository, and then it is
			// that exact strategy.
			IStrategy strategy = TestFactory.SelectDefaultStrategy();
			UsageContext usageContext = new UsageContext( new Dictionary<string, IStrategy> { { strategy.Key, strategy } } );
			Assert.Null( usageContext.Current );

			usageContext.ActionInContext = "View|Product";
			Assert.Null( usageContext.Current );

			usageContext.ActionInContext = "Save|Product";
			Assert.Same( strategy, usageContext.Current );
		}

		[Fact]
		public void NavigationHandlersPrintNestedTagsOnAnExploder()
		{
			Exploder exploder = new Exploder( "source", "test", new SpecificationNavigation( new[] { "item" } ) );
			exploder.BeforeNavigateContentChain += TestApp.Navigator_BeforeNavigateContentChain;
			exploder.BeforeNavigateContent += TestApp.Navigator_BeforeNavigateContent;
			exploder.OnNavigateReadOnlyContent += TestApp.Navigator_OnNavigateReadOnlyContent;
			exploder.OnNavigateContent += TestApp.Navigator_OnNavigateContent;
			exploder.AfterNavigateContent += TestApp.Navigator_AfterNavigateContent;
			exploder.AfterNavigateContentChain += TestApp.Navigator_AfterNavigateContentChain;

			string output = ConsoleCapture.Run( exploder.Execute );

			// Blank lines are dropped before comparing. Content holds one ContentSegment with two
			// Items: the first wraps a Name with empty read-only content, and the second holds
			// "item".
			Assert.Equal( new[] { "<Content model='source'>", "<ContentSegment content='System.String[]'>", "<Item>", "<Name>", "Read Only Content:  ", "</Name>", "</Item>",
				"<Item>", "Read Only Content:  item", "</Item>", "</ContentSegment>", "</Content>" }, output.Split( Environment.NewLine, StringSplitOptions.RemoveEmptyEntries ) );
		}
	}
}
