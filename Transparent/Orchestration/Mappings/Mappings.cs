namespace Transparent.Orchestration.Mappings
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Reflection;

	/// <summary>
	/// Maps the properties named in Source onto those named in Target, paired by position in
	/// their '|'-separated lists, for one context or action, through a transform type.
	/// </summary>
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true )]
	public class MappingStringAttribute : Attribute
	{
		/// <summary>
		/// The old form: the operation is the transform type.
		/// </summary>
		public MappingStringAttribute( Type context, Type operation, string source, string target )
			: this( null, context, source, target, operation, false )
		{
		}

		public MappingStringAttribute( string actionInContext, Type context, string source, string target, Type transform, bool overwrite )
		{
			ActionInContext = actionInContext;
			Context = context;
			Source = source;
			Target = target;
			Transform = transform;
			Overwrite = overwrite;
		}

		public string ActionInContext { get; }

		public Type Context { get; }

		public string Source { get; }

		public string Target { get; }

		public Type Transform { get; }

		public bool Overwrite { get; }

		/// <summary>
		/// The mappings on the type itself, then those on its properties.
		/// </summary>
		public static List<MappingStringAttribute> GetMappings( Type type )
		{
			List<MappingStringAttribute> mappings = new List<MappingStringAttribute>( type.GetCustomAttributes<MappingStringAttribute>() );
			foreach ( PropertyInfo property in type.GetProperties() )
			{
				mappings.AddRange( property.GetCustomAttributes<MappingStringAttribute>() );
			}

			return mappings;
		}

		public Transform_ObjectProperty2ObjectProperty CreateTransform()
		{
			return ( Transform_ObjectProperty2ObjectProperty ) Activator.CreateInstance( Transform, this );
		}
	}

	/// <summary>
	/// Copies each mapped source property to its paired target property.
	/// </summary>
	public class Transform_ObjectProperty2ObjectProperty
	{
		private readonly MappingStringAttribute _mapping;

		public Transform_ObjectProperty2ObjectProperty( MappingStringAttribute mapping )
		{
			_mapping = mapping;
		}

		public MappingStringAttribute Mapping
		{
			get { return _mapping; }
		}

		/// <summary>
		/// Traces each pair with its value through the processor. With no target only the values
		/// are traced: that is a view. Without overwrite a target value already set is kept. A
		/// name the type lacks is traced at Warning and skipped.
		/// </summary>
		public void Execute( object source, object target, bool overwrite, Processor processor )
		{
			string[] sourceNames = _mapping.Source.Split( '|' );
			string[] targetNames = _mapping.Target.Split( '|' );
			for ( int i = 0; i < Math.Min( sourceNames.Length, targetNames.Length ); i++ )
			{
				PropertyInfo from = source.GetType().GetProperty( sourceNames[ i ] );
				PropertyInfo to = target == null ? null : target.GetType().GetProperty( targetNames[ i ] );
				if ( from == null || ( target != null && to == null ) )
				{
					processor.Write( TraceLevel.Warning, "MissingProperty", null, "source", sourceNames[ i ], "target", targetNames[ i ] );
					continue;
				}

				object value = from.GetValue( source, null );
				if ( to != null && ( overwrite || !IsSet( to, target ) ) )
				{
					to.SetValue( target, value, null );
				}

				processor.Write( TraceLevel.Info, "Property", value, "source", sourceNames[ i ], "target", targetNames[ i ] );
			}
		}

		private static bool IsSet( PropertyInfo property, object target )
		{
			object value = property.GetValue( target, null );
			return value != null && !( property.PropertyType.IsValueType && value.Equals( Activator.CreateInstance( property.PropertyType ) ) );
		}
	}

	/// <summary>
	/// The old name of Transform_ObjectProperty2ObjectProperty.
	/// </summary>
	public class Operation_Object2Object : Transform_ObjectProperty2ObjectProperty
	{
		public Operation_Object2Object( MappingStringAttribute mapping ) : base( mapping ) { }
	}

	/// <summary>
	/// Names the object-to-object mapping context.
	/// </summary>
	public class Context_Object2Object
	{
	}
}
