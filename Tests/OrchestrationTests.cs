/*
 * Provides ConsoleCapture, and tests mapping output and its saved log, trap specifications and
 * commands, exploder output over a file stream, and property transforms with and without
 * overwrite.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Transparent.Orchestration;
using Transparent.Orchestration.Mappings;
using Transparent.Orchestration.Test;
using Transparent.Orchestration.Trap;
using Xunit;

// The jobs print to the console, which the tests capture one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Transparent.Tests
{
	/// <summary>
	/// Swaps Console.Out for a StringWriter while the job runs. The finally block restores the
	/// previous writer even when the job throws, but in that case the exception propagates and the
	/// captured text is never returned.
	/// </summary>
	public static class ConsoleCapture
	{
		public static string Run( Action job )
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut( output );
			try
			{
				job();
			}
			finally
			{
				Console.SetOut( console );
			}

			return output.ToString();
		}
	}

	public class OrchestrationTests
	{
		[Fact]
		public void TestMappingCopiesP1IntoTextAndSavesTheLog()
		{
			// TestMapping prints four lines, and its saved log holds exactly one Property pair, P1
			// to Text, with the value Hello.
			string output = ConsoleCapture.Run( TestApp.TestMapping );

			Assert.Equal( new[] { "Hello Alex Sampleton", "EMPTY EMPTY EMPTY", "Hello Alex Sampleton", "EMPTY Hello EMPTY" },
				output.Split( Environment.NewLine, StringSplitOptions.RemoveEmptyEntries ) );
			XElement pair = XElement.Load( "CommandTransform_Property2Property.xml" ).Elements( "Property" ).Single();
			Assert.Equal( ( "P1", "Text", "Hello" ), ( ( string ) pair.Attribute( "source" ), ( string ) pair.Attribute( "target" ), pair.Value ) );
		}

		[Fact]
		public void TrapRunsTheSpecifiedMethodThroughTheCommandItsContextNames()
		{
			int calls = 0;
			object target = new object();
			// The handler checks that it receives the target as sender, and counts its calls.
			SpecificationTrap<EventArgs> spec = new SpecificationTrap<EventArgs>( ( sender, e ) => { Assert.Same( target, sender ); calls++; }, target, new EventArgs() );

			Assert.True( spec.IsValid() );
			XElement report = XElement.Parse( new SpecificationReporter( spec ).ConstraintActivityAsXml() );
			// The report must hold exactly four Constraint entries marked valid.
			Assert.Equal( 4, report.Elements( "Constraint" ).Count( c => ( string ) c.Attribute( "valid" ) == "True" ) );

			// The command is built by reflection from the type named by the spec's context
			// descriptor, with the spec passed to its constructor and ignoreCase set.
			Type specType = spec.Context.Descriptor.Type;
			CommandTrap<SpecificationTrap<EventArgs>> trap = ( CommandTrap<SpecificationTrap<EventArgs>> ) specType.Assembly.CreateInstance( specType.FullName,
				true, BindingFlags.CreateInstance, null, new object[] { spec }, null, null );
			trap.Execute();
			Assert.Equal( 1, calls );
			Assert.True( spec.IsValid() );
		}

		[Fact]
		public void TrapKeepsAnInvalidSpecFromRunningAndTrapsAFailure()
		{
			int calls = 0;
			// With a null target the spec is invalid and the handler never runs.
			SpecificationTrap<EventArgs> noTarget = new SpecificationTrap<EventArgs>( ( sender, e ) => calls++, null, new EventArgs() );
			new CommandTrap<SpecificationTrap<EventArgs>>( noTarget ).Execute();
			Assert.False( noTarget.IsValid() );
			Assert.Equal( 0, calls );

			// The handler's exception must not escape Execute: it is kept in Failure, and the spec
			// then reports itself invalid.
			SpecificationTrap<EventArgs> failing = new SpecificationTrap<EventArgs>( ( sender, e ) => throw new InvalidOperationException( "trapped" ), new object(), new EventArgs() );
			new CommandTrap<SpecificationTrap<EventArgs>>( failing ).Execute();
			Assert.Equal( "trapped", failing.Failure.Message );
			Assert.False( failing.IsValid() );
		}

		[Fact]
		public void TestExploderNestsItsOutputAndExploresAFileStream()
		{
			// GetTempFileName creates an empty file, so FileMode.Open succeeds. The using block
			// closes the stream before the finally block deletes the file.
			string path = Path.GetTempFileName();
			try
			{
				using ( FileStream stream = new FileStream( path, FileMode.Open ) )
				{
					// Gives the exploder helpers a fresh static Hashtable before this run.
					TestApp._currentSenderList = new Hashtable();
					string output = ConsoleCapture.Run( () => TestApp.TestExploder( new ArrayList { stream } ) );

					Assert.StartsWith( "<Content source='System.Object'>" + Environment.NewLine + "<ContentSegment content='System.Collections.ArrayList'>" + Environment.NewLine + "<Item>", output );
					Assert.Contains( "<ContentSegment content='System.Reflection.MemberInfo[]'>", output );
					Assert.Contains( "Read Only Content:  System.String Name" + Environment.NewLine + "</Name>" + Environment.NewLine + "<Value>" + Environment.NewLine + path, output );
					foreach ( string tag in new[] { "Content", "ContentSegment", "Item" } )
					{
						// The "[ >]" suffix stops "<Content" from also counting "<ContentSegment".
						// Each tag must open more than once and close as often as it opens.
						int opened = Regex.Matches( output, "<" + tag + "[ >]" ).Count;
						Assert.True( opened > 1 && opened == Regex.Matches( output, "</" + tag + ">" ).Count, tag );
					}
				}
			}
			finally
			{
				File.Delete( path );
			}
		}

		[Fact]
		public void TransformKeepsASetTargetUnlessOverwritingAndSkipsAMissingName()
		{
			MappingTestClass source = new MappingTestClass { P1 = "Hello", P3 = "Sampleton" };
			MappingTestClass target = new MappingTestClass { Text = "Kept" };
			Processor processor = new Processor( source, new StringBuilder(), false, TraceLevel.Warning );
			// Pairs by position: Missing to Text, P1 to Text, and P3 to P3.
			Transform_ObjectProperty2ObjectProperty transform = new MappingStringAttribute( null, null, "Missing|P1|P3", "Text|Text|P3", typeof( Transform_ObjectProperty2ObjectProperty ), false ).CreateTransform();

			transform.Execute( source, target, false, processor );
			// Missing is skipped with a warning. Text already holds "Kept", so without overwrite
			// it is left alone. P3 was unset, so it becomes Sampleton.
			Assert.Equal( "EMPTY Kept Sampleton", target.ToString() );
			// The processor is at Warning level, and the log parses as a single element, so only
			// the warning was kept.
			XElement warning = XElement.Parse( processor.Log );
			Assert.Equal( ( "Warning", "Missing" ), ( ( string ) warning.Attribute( "level" ), ( string ) warning.Attribute( "source" ) ) );

			// With overwrite on, P1's "Hello" replaces "Kept".
			transform.Execute( source, target, true, processor );
			Assert.Equal( "EMPTY Hello Sampleton", target.ToString() );
		}
	}
}
