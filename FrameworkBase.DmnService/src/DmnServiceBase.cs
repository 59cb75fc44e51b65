/*
 * Base class that starts a transaction on the database factory whenever a domain service is
 * constructed.
 */
using Newtouch.Infrastructure;
using FrameworkBase.Infrastructure;

namespace FrameworkBase.DmnService
{	
	public abstract class DmnServiceBase : EFDBBase
	{
		private static bool? createTransaction;

		public DmnServiceBase(IDatabaseFactory databaseFactory) : base(databaseFactory)
		{
			// An unset flag counts as true.
			if (createTransaction ?? true)
			{
                databaseFactory.BeginTransaction();
			}
		}
	}
}
