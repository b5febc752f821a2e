using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using Transparent;
using Transparent.Tools;
using Transparent.Orchestration.Trap;
using Transparent.Orchestration.Transform;
using Transparent.Orchestration.Decorator;
using Transparent.Orchestration.Mappings;



namespace Transparent.Orchestration.Test
	{
    /// <summary>
    /// SUMMARY:  Contains the TestApp Start-Up class
    /// 
    /// RESPONSIBILITIES:
    ///     --It is responsible for setting up the environment for testing of the Orchestration Components.
    ///     --The parameter sets in this class are all for the purpose of a test run as initial input variables.
    /// </summary>
	public class TestApp
		{
        // !!!!Beginning of Variable/Param Declaration
        public static Hashtable _currentSenderList;




        /// <summary>
        /// SUMMARY:  This is a generic workflow scenario
        /// </summary>
        public static void TestTrap()
            {
            //===================================================================================================
            // Set Up an Instances of the Three Cornerstone Classes
            //===================================================================================================
            // Target = The object the Specification Targets
            object target = new object();

            // Parameter = If exists, it can be a requirement of testing the Target
            EventArgs parameter = new EventArgs();

            //  The Specification = the Cornerstone of the entire model, everything stems from it.
            EventHandler<EventArgs> spec = MyMethod; // For now, a generic delegate
            SpecificationTrap<EventArgs> app_spec = new SpecificationTrap<EventArgs>(spec,target,parameter);
            //===================================================================================================
            //  Test that the Specification Content is allowed to exist in it's current state.
            //===================================================================================================
            if (app_spec.IsValid() == true)
                {
                // MyMethod blocks on a key press, so TestTrap waits here for console input.
                spec(app_spec.Sender,app_spec.EventArgs);
                }

            //===================================================================================================
            //   Write the Run-Time Report
            //===================================================================================================
            Console.WriteLine(Environment.NewLine);
            //  Thisguy now knows how to write it's own Report because it is the Relator between the Content Provider and the Report Factory
            SpecificationReporter spec_reporter = new SpecificationReporter(app_spec);
            StringBuilder tracker = new StringBuilder();
            tracker.Append(spec_reporter.ConstraintActivityAsXml());

            // Relative path, so the report lands in the current working directory and overwrites
            // any earlier run.
            string report_file = "09042006_out.xml";
            File.WriteAllText(report_file,tracker.ToString());
            // Opens the XML with the shell's default handler for its extension. This needs a file
            // association, or Start throws.
            Process.Start(new ProcessStartInfo(report_file) { UseShellExecute = true });

            // Check to see if we have a Trap running
            Type specType = app_spec.Context.Descriptor.Type;
            // Only prints a message. The creation below runs whether or not the descriptor names
            // this trap type.
            if (specType == typeof(CommandTrap<SpecificationTrap<EventArgs>>))
                {
                Console.WriteLine("Hooray!");
                }

            // Get a Command Trap instantiated to run the ConstrainMethod
            CommandTrap<SpecificationTrap<EventArgs>> command_trap;
            try
                {
                Assembly assembly = specType.Assembly;
                // Builds the trap by name from the type the spec's context describes, passing
                // app_spec as the sole constructor argument. The cast throws if that type is not a
                // CommandTrap of SpecificationTrap<EventArgs>.
                command_trap = (CommandTrap<SpecificationTrap<EventArgs>>)assembly.CreateInstance(specType.FullName,
                                true,BindingFlags.CreateInstance,null,new object[] { app_spec },null,null);
                }
            catch (Exception e)
                {
                // Rethrowing with "throw e" resets the stack trace to this line, so the original
                // throw site is lost.
                throw e;
                }

            if(command_trap == null)
                {
                // Reached when CreateInstance returns null instead of throwing, which happens when
                // no type of that name is found in the assembly.
                throw new InvalidCastException("Can't get an instance of CommandTrap!");
                }

            // Check that we have a Command Spec in the Command Trap
            if (command_trap.Specification == null)
                {
                Console.WriteLine("Bad! Trap Command Spec is NULL!");
                }

            // Executes the trap even when its Specification is null, because the check above only
            // prints a warning.
            command_trap.Execute();

            // Validity is checked again after Execute because the trap may have changed what the
            // spec holds. MyMethod runs only if it still passes.
            if (app_spec.IsValid() == true)
                {
                spec(app_spec.Sender,app_spec.EventArgs);
                }
            }

        public static void TestExploder(IList list)
            {
            SpecificationNavigation navigation_spec = new SpecificationNavigation(list);
            Exploder container = new Exploder(new object(), "test", navigation_spec);

            // Handlers print matching open and close tags, so the output nests as Content, then
            // ContentSegment, then Item.
            container.BeforeNavigateContentChain += new ContentNavigationChainDelegate(Navigator_BeforeNavigateContentChain);
            container.BeforeNavigateContent += new ContentNavigationReadOnlyDelegate(Navigator_BeforeNavigateContent);
            container.OnNavigateReadOnlyContent += new ContentNavigationReadOnlyDelegate(Navigator_OnNavigateReadOnlyContent);
            container.OnNavigateContent += new ContentNavigationDelegate(Navigator_OnNavigateContent);
            container.AfterNavigateContent += new ContentNavigationReadOnlyDelegate(Navigator_AfterNavigateContent);
            container.AfterNavigateContentChain += new ContentNavigationReadOnlyDelegate(Navigator_AfterNavigateContentChain);
            container.Execute();
            }

        public static void TestMapping()
            {
            MappingTestClass source_1 = new MappingTestClass();
            MappingTestClass target_1 = new MappingTestClass();

            source_1.P1 = "Hello";
            source_1.Text = "Alex";
            source_1.P3 = "Sampleton";

            Console.WriteLine(source_1.ToString());
            Console.WriteLine(target_1.ToString());

            StringBuilder tracker = new StringBuilder();
            // The source is copied into the target according to the MappingString attributes on
            // MappingTestClass. The debug processor wraps the source and the tracker collects the
            // log.
            CommandTransform CT_Property2Property = new CommandTransform_Property2Property(source_1,target_1,false, tracker, new DecoratorTransform_Property2Property(new ProcessorDebug_Transform(source_1)), TraceLevel.Warning);
            CT_Property2Property.Execute();

            // Printing both objects again shows which properties the transform copied.
            Console.WriteLine(source_1.ToString());
            Console.WriteLine(target_1.ToString());

            // Only true when the command still reports the Warning level it was constructed with.
            // The saved log is then opened with its default handler.
            if (CT_Property2Property.TraceLevel == TraceLevel.Warning)
                {
                Process.Start(new ProcessStartInfo(FileProcessor.SaveLogAsXml(CT_Property2Property)) { UseShellExecute = true });
                }
            }

        [STAThread]
        public static void Main()
            {
            // Must be created before any navigation handler runs, because
            // Navigator_OnNavigateReadOnlyContent adds to it without a null check.
            _currentSenderList = new Hashtable();

            TestMapping();

            // Keeps the console window open until a key is pressed.
            Console.ReadKey();
            }
        /// <summary>
        /// SUMMARY:  A Generic Method to be Tested within a Process whose objective is focused on Automation over Class Invariance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void MyMethod<TEventArgs>(object sender, TEventArgs e)
            {
            Console.WriteLine("Press any key to continue.  Wait For it...");
            Console.ReadKey();
            return;
            }

        // _______________________________________________________________________________
        // DEBUG FUNCTIONS CODE
        public static void Navigator_BeforeNavigateContentChain(IContentNavigator navigator, object sender, ControlFlowEventArgs e)
            {
            Console.WriteLine(String.Format("<Content source='{0}'>", sender.ToString()));
            }

        public static void Navigator_BeforeNavigateContent(IContentNavigator navigator, object sender)
            {
            Console.WriteLine(String.Format("<ContentSegment content='{0}'>", sender.ToString()));
            }

        public static void Navigator_OnNavigateReadOnlyContent(IContentNavigator navigator, object sender)
            {
            Console.WriteLine("<Item>");

            StringBuilder item_name = new StringBuilder();
            StringBuilder item_value = new StringBuilder();
            try
                {
                if (sender is System.IO.FileStream)
                    {
                    // Hashtable.Add throws ArgumentException if "Item_01" is already present. A
                    // second FileStream would fail here and its exception text would go into the
                    // value block.
                    _currentSenderList.Add("Item_01", sender);
                    // Recurses into a nested Exploder over the stream's members, so its report
                    // prints inside this <Item>.
                    TestExploder(sender.GetType().GetMembers());
                    }

                if (sender is System.Reflection.MemberInfo)
                    {                   
                    item_name.Append(sender.ToString());
                    MemberInfo member = (MemberInfo)sender;
                    if (member.MemberType == MemberTypes.Property)
                        {
                        PropertyInfo pi = (PropertyInfo)member;
                        // Reads the property from the stream stored under "Item_01". If that key
                        // was never added, the lookup yields null and instance properties throw.
                        // The catch below records that.
                        Object value = pi.GetValue(_currentSenderList["Item_01"], null);
                        // A property returning null throws NullReferenceException here, which also
                        // lands in the catch.
                        item_value.Append(value.ToString());
                        }
                    }
                }
            catch (Exception e)
                {
                // Errors are reported as the item's value rather than propagated, so navigation
                // continues with the next item.
                item_value.Append(e.ToString());
                }
            Console.WriteLine("<Name>");
            Console.WriteLine(String.Format("Read Only Content:  {0}", item_name));
            Console.WriteLine("</Name>");
            // The <Value> block is omitted when nothing was read, as for non-property members.
            if (item_value.Length > 0)
                {
                Console.WriteLine("<Value>");
                Console.WriteLine(item_value.ToString());
                Console.WriteLine("</Value>");
                }
            Console.WriteLine("</Item>");
            }

        public static void Navigator_OnNavigateContent(IContentNavigator navigator, ref object sender)
            {
            Console.WriteLine("<Item>");
            Console.WriteLine(String.Format("Read Only Content:  {0}", sender.ToString()));
            Console.WriteLine("</Item>");
            }

        public static void Navigator_AfterNavigateContent(IContentNavigator navigator, object sender)
            {
            Console.WriteLine("</ContentSegment>");
            }

        public static void Navigator_AfterNavigateContentChain(IContentNavigator navigator, object sender)
            {
            Console.WriteLine("</Content>");
            }

        // _______________________________________________________________________________
		} // End of TestApp Class Declaration



    // _______________________________________________________________________________
    // ----------- MAPPING TEST ---------------------------------------------------------
    /// <summary>
    ///  Because Mapping has not been setup to be permanently added to the Orchestration Component.
    ///  I made a quick test, to see if there's anything left that would break the component.
    /// </summary>
    public class MappingTestClass
        {
        public MappingTestClass()
            {
            }

        public override string  ToString()
            {
            // Null fields print as EMPTY, so a fresh instance prints "EMPTY EMPTY EMPTY" and the
            // sample source prints "Hello Alex Sampleton".
            string p1_out = _p1 == null ? "EMPTY" : _p1;
            string p2_out = _p2 == null ? "EMPTY" : _p2;
            string p3_out = _p3 == null ? "EMPTY" : _p3;

            return String.Format("{0} {1} {2}", p1_out, p2_out, p3_out);
            }

        /// <summary>
        /// Maps P1 to Text with the Object2Object context and operation. Renaming either property
        /// breaks the mapping, since the names are given as strings.
        /// </summary>
        [MappingString(typeof(Context_Object2Object), typeof(Operation_Object2Object), "P1", "Text")]
        public string P1
            {
            get { return _p1; }
            set { _p1 = value; }
            }

        public string Text
            {
            get { return _p2; }
            set { _p2 = value; }
            }

        public string P3
            {
            get { return _p3; }
            set { _p3 = value; }
            }

        // __________________________________________________________
        // State
        private string 	_p1 = null;
        private string 	_p2 = null;
        private string 	_p3 = null;
        }
    }
