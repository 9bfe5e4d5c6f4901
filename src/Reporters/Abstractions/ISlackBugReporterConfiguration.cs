namespace Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions
{
	/// <summary>
	/// Конфигурация слак репортера.
	/// </summary>
	public interface ISlackBugReporterConfiguration
	{
		/// <summary>
		/// Слак хук.
		/// </summary>
		public string Hook { get; }

		/// <summary>
		/// Название приложения.
		/// </summary>
		public string AppName { get; }
	}
}
