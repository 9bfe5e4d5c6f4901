namespace Cyvatra.Libraries.CSharp.Server.Reporters.Abstractions
{
	/// <summary>
	/// Расширенный конфигуратор слак репортера.
	/// </summary>
	public interface IExtendedSlackBugReporterConfiguration : ISlackBugReporterConfiguration
	{
		/// <summary>
		/// Канал.
		/// </summary>
		public string Channel { get; }

		/// <summary>
		/// Имя пользователя.
		/// </summary>
		public string Username { get; }

		/// <summary>
		/// Имя иконки.
		/// </summary>
		public string IconEmoji { get; }

		/// <summary>
		/// Ссылка на иконку.
		/// </summary>
		public string IconUrl { get; }
	}
}
