// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest.Get makes a real HTTP GET with
// System.Net.Http.HttpClient on a background task; the operation is done when the answer has arrived. Not the
// engine; written from the game's calls.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] bytes = new byte[0];

		public string text => System.Text.Encoding.UTF8.GetString(bytes);
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task task;

		public override bool isDone
		{
			get { return task == null || task.IsCompleted; }
			protected set { }
		}
	}

	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// Requests here time out after 30 seconds; Unity's timeout defaults to none.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		UnityWebRequestAsyncOperation operation;

		public enum Result
		{
			InProgress,
			Success,
			ConnectionError,
			ProtocolError
		}

		public string url;

		public DownloadHandler downloadHandler = new DownloadHandler();

		public long responseCode { get; private set; }

		public string error { get; private set; }

		public Result result { get; private set; } = Result.InProgress;

		public bool isNetworkError => result == Result.ConnectionError;

		public bool isHttpError => result == Result.ProtocolError;

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest { url = uri };
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent");
			}
			operation = new UnityWebRequestAsyncOperation();
			operation.task = Task.Run(Fetch);
			return operation;
		}

		async Task Fetch()
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					downloadHandler.bytes = body;
					responseCode = (long)response.StatusCode;
					if (response.IsSuccessStatusCode)
					{
						result = Result.Success;
					}
					else
					{
						error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
						result = Result.ProtocolError;
					}
				}
			}
			catch (Exception e)
			{
				error = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
				result = Result.ConnectionError;
			}
		}

		/// <summary>
		/// Does nothing here; Unity's Dispose frees the request's native resources.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
