/*
 * Builds a TransparentController from test strategies and a Product, runs it once per available
 * command, and gathers each run's log into XML-style text that Main2 saves and opens. The call
 * chain is CreateController, then PrepareCommandStrategies, then ConfigureBusinessObjects, then
 * ConfigureStrategyRepository. After that, PerformControllerTest drives the runs through
 * ExecuteController and ActivityMessage. Main2 must create _currentSenderList and initialise
 * ActiveRecord before the test runs. The Navigator handlers write tags to the console, and the
 * read-only content handler uses _currentSenderList to read property values from the last
 * FileStream it saw.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;

using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;

using Transparent.Factory;
using Transparent.Controller;
using Transparent.Test;
using Transparent.Orchestration;
using Transparent.Orchestration.Mappings;
using Transparent.DataStore;
using Transparent.Tools;

namespace Transparent.Test.Controller
{
    public class TestApp
    {
        /// <summary>
        /// Holds the current object under the key "Item_01". It is created in Main2, so it is null
        /// until Main2 runs.
        /// </summary>
        public static Hashtable _currentSenderList;

        /// <summary>
        /// For each action key, creates a TestStrategy for that business object and gives the
        /// object the usageContext passed in. It puts the repository on the strategy's usage
        /// context and sets ActionInContext to the key. SetupTransform is called only after the
        /// repository and action are in place.
        /// </summary>
        public static Dictionary<string, IStrategy> ConfigureStrategyRepository(ref Dictionary<string, IBusinessObject> contexts, ref IUsageContext usageContext) {
            Dictionary<string, IStrategy> repository = new Dictionary<string, IStrategy>();
            IStrategy strategy = null;
            foreach (string action in contexts.Keys) {
                if (!repository.ContainsKey(action)) {
                    strategy = new TestStrategy(contexts[action], usageContext);
                    contexts[action].UsageContext = usageContext;
                    repository.Add(action, strategy);
                    strategy.UsageContext.Repository = repository;
                    contexts[action].UsageContext.ActionInContext = action;
                    strategy.UsageContext.ActionInContext = action;
                    strategy.SetupTransform();
                    strategy = null;
                }
            }
            // The same dictionary is also stored on the caller's usage context, so it stays
            // reachable after the return.
            usageContext.Repository = repository;
            return repository;
        }

        /// <summary>
        /// Only actions[0] gets a Product, so AvailableActionsInContext must return at least one
        /// action. This method discards the returned repository, but it stays reachable through the
        /// usage context.
        /// </summary>
        public static Dictionary<string, IBusinessObject> ConfigureBusinessObjects() {

            Dictionary<string, IBusinessObject> contexts = new Dictionary<string, IBusinessObject>();
            string[] actions = TestStrategy.AvailableActionsInContext();

            IBusinessObject context = new Product(actions[0]);
            contexts.Add(actions[0], context);

            IUsageContext usageContext = new UsageContext();

            ConfigureStrategyRepository(ref contexts, ref usageContext);

            return contexts;
        }

        /// <summary>
        /// Wraps each business object's UsageContext.Current in a DataCommand_View. first keeps the
        /// first key enumerated.
        /// </summary>
        public static BusinessObjectCommands PrepareCommandStrategies() {
            
            BusinessObjectCommands commands = new BusinessObjectCommands();
            Dictionary<string, IBusinessObject> businessObjects = ConfigureBusinessObjects();
            IBusinessObject businessObject = null;
            string first = null;
            
            foreach (string action in businessObjects.Keys) {

                if (first == null) first = action;
                businessObject = businessObjects[action];
                businessObject.UsageContext.ActionInContext = action;

                commands.Add(new DataCommand_View(businessObject.UsageContext.Current, true));
            }

            // commands[0] exists because ConfigureBusinessObjects always adds one business object.
            commands[0].Strategy.UsageContext.ActionInContext = first;

            return commands;
        }

        /// <summary>
        /// The start tick count is taken once before the loop, so each ExecutionTime measures from
        /// the start of the whole test, not from the start of that command.
        /// </summary>
        public static IAppCommand PerformControllerTest() {

            long ticksInitial = DateTime.Now.Ticks;

            TransparentController controller = CreateController() as TransparentController;

            StringBuilder output = new StringBuilder();
            StringBuilder logger = new StringBuilder();
            // Records an "Initial" list of the available commands in logger before any command
            // runs.
            ActivityMessage(controller, "AvailableCommands", "Initial", ref logger);

            string requestedAction = string.Empty;
            for (int counter = 0; counter < controller.AvailableCommands.Count; counter++) {

                output = new StringBuilder();

                // The action for each command is its strategy model's Tag. It is set on the
                // strategy and on the controller before Configure(true).
                requestedAction = controller.AvailableCommands[counter].Strategy.Model.Tag;
                controller.AvailableCommands[counter].Strategy.UsageContext.ActionInContext = requestedAction;

                controller.RequestedActionInContext = requestedAction;

                // Clear Constructor logger messages so Controller.Execute does not repeat logged activity per Command.
                controller.Logger = new StringBuilder();

                controller.Configure(true);

                ExecuteController(ref output, ticksInitial, ref controller);

                // Each run's log is wrapped in an Activity element and added to the combined log.
                logger.AppendFormat("<{0}>{1}</{0}>", "Activity", controller.Log);

            }

            // Replaces the controller's logger with the combined one, so the caller sees every
            // Activity block.
            controller.Logger = logger;

            return controller;
        }

        /// <summary>
        /// The list holds one Product with a new GUID when there is any command, and is null
        /// otherwise. The controller is given the first action name.
        /// </summary>
        public static IAppCommand CreateController() {

            string[] actions = TestStrategy.AvailableActionsInContext();
            BusinessObjectCommands commands = PrepareCommandStrategies();
            
            IList list = null;
            if (commands.Count > 0) {
                Product product = new Product(new UsageContext(), "Me"); // Simple Usage Context Used
                product.Id_GUID = Guid.NewGuid();
                product.Description = "My Hat"; 
                product.UseDefaultInstance = false;
                list = new object[] { product };
            }

            TransparentController controller = new TransparentController(actions[0], commands, list);
            
            return controller;
        }

        /// <summary>
        /// Writes the requested action and the model, runs Execute, and then adds the timing
        /// elements. All of this goes into controller.Logger after execution.
        /// </summary>
        public static void ExecuteController(ref StringBuilder output, long ticksInitial, ref TransparentController controller) {
            
            output.AppendFormat("<RequestedActionInContext>{0}</RequestedActionInContext>", controller.RequestedActionInContext);
            output.AppendFormat("<Model>{0}</Model>", controller.Model.ToString());

            controller.Execute();

            long ticksFinal = DateTime.Now.Ticks;

            output.AppendFormat("<Ticks state='Initial'>{0}</Ticks>", ticksInitial.ToString());
            output.AppendFormat("<Ticks state='Final'>{0}</Ticks>", ticksFinal.ToString());

            // Subtracts the two tick counts. For example, 1,000,000 and 3,500,000 ticks give
            // 2,500,000 ticks, which prints as 00:00:00.2500000.
            output.AppendFormat("<ExecutionTime>{0}</ExecutionTime>", new TimeSpan(ticksFinal).Subtract(new TimeSpan(ticksInitial)).ToString());

            controller.Logger.Append(output.ToString());

        }

        /// <summary>
        /// Wraps its output in an element named blockElementName. Only "AvailableCommands" and
        /// "State" add content inside it; any other name gives an empty element. Commands whose
        /// Strategy is null are skipped.
        /// </summary>
        public static void ActivityMessage(TransparentController controller, string blockElementName, string state, ref StringBuilder output) {

            output.AppendFormat("<{0}>", blockElementName);

            IStrategy strategy = null;
            for (int counter = 0; counter < controller.AvailableCommands.Count; counter++) {
                
                strategy = controller.AvailableCommands[counter].Strategy;

                if  (strategy != null) {
                    if (blockElementName.Equals("AvailableCommands")) {
                        // The placeholders are key, then model tag, then state, even though state
                        // comes first in the output.
                        output.AppendFormat("<Item state='{2}' key='{0}' modelTag='{1}'/>", strategy.Key, strategy.Model.Tag, state);
                    }
                    if (blockElementName.Equals("State")) {
                        LogCommands(strategy.PendingCommands, "Pending", state, ref output);
                        LogCommands(strategy.UsedCommands, "Used", state, ref output);
                    }
                }
            }

            output.AppendFormat("</{0}>", blockElementName);
        }

        /// <summary>
        /// A null or empty dictionary writes nothing. Commands whose Model is not an
        /// IBusinessObject are skipped.
        /// </summary>
        public static void LogCommands(Dictionary<string, IAppCommand> commands, string commandSet, string state, ref StringBuilder output) {
            
            if (commands != null && commands.Count > 0) {

                IBusinessObject businessObject = null;

                foreach (string commandKey in commands.Keys) {

                    businessObject = commands[commandKey].Model as IBusinessObject;

                    if (businessObject != null) {
                        output.AppendFormat("<Command set='{2}' state='{1}'>{0}</Command>", businessObject.Display, state, commandSet);
                    }
                }
            }
        }
        
        public static IConfigurationSource GetActiveRecordConfigurationSource() {

            IConfigurationSource source = new Castle.ActiveRecord.Framework.Config.ActiveRecordSectionHandler();

            return source;
        }

        public static void InitializeActiveRecord() {

            // Registers the ActiveRecord types found in the assembly that holds Product. Main2
            // calls this before the controller test.
            ActiveRecordStarter.Initialize(Assembly.GetAssembly(typeof(Product)), GetActiveRecordConfigurationSource());
        }

        /// <summary>
        /// Creates the hashtable, initialises ActiveRecord and runs the test. It then saves the log
        /// as XML and opens the returned path through the shell, so the operating system picks the
        /// program.
        /// </summary>
        public static void Main2() {

            // used by mapping transforms during run-time
            _currentSenderList = new Hashtable();

            InitializeActiveRecord();
            IAppCommand controller = PerformControllerTest();

            if (controller != null) {
                
                Process.Start(new ProcessStartInfo(FileProcessor.SaveLogAsXml(controller)) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Ignores its arguments and blocks until a key is pressed.
        /// </summary>
        public static void MyMethod<TEventArgs>(object sender, TEventArgs e) {

            Console.WriteLine("Press any key to continue.  Wait For it...");
            Console.ReadKey();
        }

        /// <summary>
        /// The chain handlers open and close Content, and the content handlers open and close
        /// ContentSegment, so the console output nests.
        /// </summary>
        public static void Navigator_BeforeNavigateContentChain(IContentNavigator navigator, object sender, ControlFlowEventArgs e) {

            Console.WriteLine(string.Format("<Content model='{0}'>", sender.ToString()));
        }

        public static void Navigator_BeforeNavigateContent(IContentNavigator navigator, object sender) {

            Console.WriteLine(string.Format("<ContentSegment content='{0}'>", sender.ToString()));
        }

        /// <summary>
        /// A FileStream sender is stored as the reference object. A later MemberInfo sender that is
        /// a property is read from that stored object. Any exception, such as a null property value
        /// or no stored object, is caught and written as the Value text. Name is always written;
        /// Value is written only when it is not empty.
        /// </summary>
        public static void Navigator_OnNavigateReadOnlyContent(IContentNavigator navigator, object sender) {
            Console.WriteLine("<Item>");
            StringBuilder name = new StringBuilder();
            StringBuilder value = new StringBuilder();
            try {
                if (sender is FileStream) {

                    _currentSenderList["Item_01"] = sender; // add point of reference of current object being mapped.
                }
                if (sender is MemberInfo) {
                    name.Append(sender.ToString());
                    MemberInfo mi = (MemberInfo)sender;
                    if (mi.MemberType == MemberTypes.Property) {
                        PropertyInfo pi = mi as PropertyInfo;
                        object propertyValue = pi.GetValue(_currentSenderList["Item_01"], null);
                        value.Append(propertyValue.ToString());
                    }
                }
            } catch (Exception ex) {
                value.Append(ex.ToString());
            }
            Console.WriteLine("<Name>");
            Console.WriteLine(string.Format("Read Only Content:  {0}", name));
            Console.WriteLine("</Name>");
            if (value.Length > 0) {
                Console.WriteLine("<Value>");
                Console.WriteLine(value.ToString());
                Console.WriteLine("</Value>");
            }
            Console.WriteLine("</Item>");
        }

        /// <summary>
        /// sender is passed by ref, but this handler only prints it.
        /// </summary>
        public static void Navigator_OnNavigateContent(IContentNavigator navigator, ref object sender) {
            Console.WriteLine("<Item>");
            Console.WriteLine(string.Format("Read Only Content:  {0}", sender.ToString()));
            Console.WriteLine("</Item>");
        }

        public static void Navigator_AfterNavigateContent(IContentNavigator navigator, object sender) {
            Console.WriteLine("</ContentSegment>");
        }

        public static void Navigator_AfterNavigateContentChain(IContentNavigator navigator, object sender) {
            Console.WriteLine("</Content>");
        }

    }

}
