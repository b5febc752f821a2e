namespace Transparent.Orchestration.Trap
{
	using System;
	using System.Diagnostics;
	using System.Text;

	/// <summary>
	/// What a trap command and a reporter need of a specification, whatever its parameter type.
	/// </summary>
	public interface ISpecificationTrap
	{
		bool IsValid();

		/// <summary>
		/// Calls the specified method with the target and the parameter.
		/// </summary>
		void Invoke();

		/// <summary>
		/// The exception a trap caught from the call; the specification is not valid while set.
		/// </summary>
		Exception Failure { get; set; }

		/// <summary>
		/// One XML entry per constraint checked.
		/// </summary>
		string ConstraintActivity { get; }
	}

	public class Descriptor
	{
		public Descriptor( Type type )
		{
			Type = type;
		}

		public Type Type { get; }
	}

	public class Context
	{
		public Context( Descriptor descriptor )
		{
			Descriptor = descriptor;
		}

		public Descriptor Descriptor { get; }
	}

	/// <summary>
	/// Specifies a method to be called on a target with a parameter. Its context describes the
	/// command that traps the call.
	/// </summary>
	public class SpecificationTrap<T> : ISpecificationTrap
	{
		private readonly EventHandler<T> _method;
		private readonly object _target;
		private readonly T _parameter;
		private readonly Processor _activity;
		private readonly Context _context = new Context( new Descriptor( typeof( CommandTrap<SpecificationTrap<T>> ) ) );

		public SpecificationTrap( EventHandler<T> method, object target, T parameter )
		{
			_method = method;
			_target = target;
			_parameter = parameter;
			_activity = new Processor( this, new StringBuilder(), true, TraceLevel.Verbose );
		}

		public object Sender
		{
			get { return _target; }
		}

		public T EventArgs
		{
			get { return _parameter; }
		}

		public Context Context
		{
			get { return _context; }
		}

		public Exception Failure { get; set; }

		public string ConstraintActivity
		{
			get { return _activity.Log; }
		}

		/// <summary>
		/// Checks every constraint, recording each, and holds when all of them do.
		/// </summary>
		public bool IsValid()
		{
			return Check( "Method", _method != null )
				& Check( "Target", _target != null )
				& Check( "Parameter", _parameter != null )
				& Check( "NoFailure", Failure == null, Failure );
		}

		public void Invoke()
		{
			_method( Sender, EventArgs );
		}

		private bool Check( string constraint, bool valid, object detail = null )
		{
			_activity.Write( valid ? TraceLevel.Info : TraceLevel.Error, "Constraint", detail, "name", constraint, "valid", valid );
			return valid;
		}
	}

	/// <summary>
	/// Runs a specification's call when it is valid, and traps an exception into it.
	/// </summary>
	public class CommandTrap<T> where T : ISpecificationTrap
	{
		public CommandTrap( T specification )
		{
			Specification = specification;
		}

		public T Specification { get; }

		public void Execute()
		{
			if ( Specification.IsValid() )
			{
				try
				{
					Specification.Invoke();
				}
				catch ( Exception e )
				{
					Specification.Failure = e;
				}
			}
		}
	}

	public class SpecificationReporter
	{
		private readonly ISpecificationTrap _specification;

		public SpecificationReporter( ISpecificationTrap specification )
		{
			_specification = specification;
		}

		public string ConstraintActivityAsXml()
		{
			return "<ConstraintActivity>" + _specification.ConstraintActivity + "</ConstraintActivity>";
		}
	}
}
