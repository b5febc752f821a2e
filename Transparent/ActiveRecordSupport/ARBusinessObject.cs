/*
 * Serves as the base for business objects identified by a Guid. Assigning Id_GUID records the
 * object in a static dictionary shared by every subclass, and Find looks it up there and keeps it
 * only if it is of the requested type. Each object owns a Processor that LogCommand writes to.
 * Setting UsageContext runs ConfigureUsageContext, which, once the object is constructed and
 * enforcement is on, rejects null.
 */
namespace Transparent.ActiveRecordSupport
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Text;

	using Transparent.Orchestration;

	/// <summary>
	/// A business object kept by its Guid. Find returns the object that was given an Id_GUID.
	/// </summary>
	public abstract class ARBusinessObject : IBusinessObject
	{
		/// <summary>
		/// Shared by all subclasses and locked on itself; it holds every registered object until
		/// the same Guid is assigned to another object.
		/// </summary>
		private static readonly Dictionary<Guid, ARBusinessObject> _store = new Dictionary<Guid, ARBusinessObject>();

		protected bool _isInitialized;
		protected bool _enforceUsageContext = true;
		protected bool _useDefaultInstance = true;
		protected Guid _id_Guid;

		private readonly Processor _processor;
		private IUsageContext _usageContext;

		protected ARBusinessObject( string tag ) : this( null, tag ) { }

		/// <summary>
		/// The context goes straight into the field, and _isInitialized is set last, so a null
		/// context is accepted during construction without the check.
		/// </summary>
		protected ARBusinessObject( IUsageContext usageContext, string tag )
		{
			_processor = new Processor( this, new StringBuilder(), false, TraceLevel.Info );
			_usageContext = usageContext;
			Tag = tag;
			_isInitialized = true;
		}

		public string Tag { get; set; }

		public bool AllowDataOperations { get; set; }

		public IUsageContext UsageContext
		{
			get { return _usageContext; }
			set
			{
				_usageContext = value;
				ConfigureUsageContext();
			}
		}

		public bool EnforceUsageContext
		{
			get { return _enforceUsageContext; }
			set { _enforceUsageContext = value; }
		}

		public bool UseDefaultInstance
		{
			get { return _useDefaultInstance; }
			set { _useDefaultInstance = value; }
		}

		public Guid Id_GUID
		{
			get { return _id_Guid; }
			set
			{
				_id_Guid = value;
				lock ( _store )
				{
					// A later assignment of the same Guid replaces the entry. Reassigning a new
					// Guid leaves the old entry pointing at this object too.
					_store[ value ] = this;
				}
			}
		}

		public string Display
		{
			get { return string.Format( "{0} [{1}]", Tag, _id_Guid ); }
		}

		public StringBuilder Logger { get { return _processor.Logger; } set { _processor.Logger = value; } }

		public string Log { get { return _processor.Log; } }

		public TraceLevel TraceLevel { get { return _processor.TraceLevel; } set { _processor.TraceLevel = value; } }

		public object GetId()
		{
			return _id_Guid;
		}

		/// <summary>
		/// Runs when UsageContext is set: once initialized, an enforced usage context may not be null.
		/// </summary>
		protected virtual void ConfigureUsageContext()
		{
			if ( _isInitialized && _enforceUsageContext && _usageContext == null )
			{
				throw new ArgumentNullException( "UsageContext", "The usage context of " + Display + " is enforced." );
			}
		}

		/// <summary>
		/// The object that was given this Id_GUID, if it is of the requested type; else null.
		/// </summary>
		public virtual IBusinessObject Find( Type requestedType, object id )
		{
			ARBusinessObject found = null;
			if ( id is Guid )
			{
				lock ( _store )
				{
					// A non-Guid id leaves found null, and IsInstanceOfType(null) is false, so
					// Find returns null.
					_store.TryGetValue( ( Guid ) id, out found );
				}
			}

			return requestedType.IsInstanceOfType( found ) ? found : null;
		}

		public abstract IBusinessObject DefaultInstance();

		public void LogCommand( object id, string command, IBusinessObject businessObject )
		{
			_processor.Write( TraceLevel.Info, command, businessObject.Display, "id", id );
		}
	}
}
