// A stand-in for Castle ActiveRecord, which no package registry serves: only the members that
// 002_TransparentTestController calls. It keeps the types it is given and maps nothing to a database.
namespace Castle.ActiveRecord.Framework
{
	public interface IConfigurationSource
	{
	}
}

namespace Castle.ActiveRecord.Framework.Config
{
	public class ActiveRecordSectionHandler : Castle.ActiveRecord.Framework.IConfigurationSource
	{
	}
}

namespace Castle.ActiveRecord
{
	using System;
	using System.Reflection;

	using Castle.ActiveRecord.Framework;

	public static class ActiveRecordStarter
	{
		public static Type[] RegisteredTypes { get; private set; }

		/// <summary>
		/// Registers the assembly's types as the ActiveRecord types.
		/// </summary>
		public static void Initialize( Assembly assembly, IConfigurationSource source )
		{
			RegisteredTypes = assembly.GetTypes();
		}
	}
}
