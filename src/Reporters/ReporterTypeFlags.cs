using System;


namespace Cyvatra.Libraries.CSharp.Server.Reporters
{
	/// <summary>
	/// Типы репортеров.
	/// </summary>
	[Flags]
	public enum ReporterTypeFlags
	{
		/// <summary>
		/// Test None by equality, because HasFlag(None) is always true.
		/// </summary>
		None = 0,

		/// <summary>
		/// Независимый.
		/// </summary>
		Independent = 1 << 0,

		/// <summary>
		/// Канал.
		/// </summary>
		Channel = 1 << 1
	}
}
