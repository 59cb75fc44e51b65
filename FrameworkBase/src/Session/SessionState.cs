/*
 * Internal holder for one settable session string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Web;
namespace Session
{
	internal class SessionState
	{
		public string SessionValue { get; set; }

		/// <summary>
		/// SessionValue stays null until set.
		/// </summary>
		public SessionState()
		{
		}
	}
}
