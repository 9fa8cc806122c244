// Stand-in for the Unity engine (UnityEngine.Debug): the log, routed through a replaceable sink. Not the engine; written from the game's calls.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		/// <summary>Receives every log line; the start program or a test may replace it. Writes "[Log] msg" etc. to Console.Out by default.</summary>
		public static Action<LogType, string> Sink = DefaultSink;

		public static void DefaultSink(LogType type, string message)
		{
			Console.Out.WriteLine("[" + type + "] " + message);
		}

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogError(object message) => Write(LogType.Error, message);

		public static void LogException(Exception exception)
		{
			Sink?.Invoke(LogType.Exception, exception == null ? "Null" : exception.GetType().FullName + ": " + exception.Message);
		}

		private static void Write(LogType type, object message)
		{
			Sink?.Invoke(type, message == null ? "Null" : message.ToString());
		}
	}
}
