// The connection to the gateway. One frame per request and per response, over TCP (TLS when useSsl):
//
//   int32 big-endian   header length               (NetworkUtils.intToByteArray / byteArrayToInt)
//   header bytes       Valvivex (HeaderExternalizer): ClientServerMessageHeader from the client,
//                      ServerClientMessageHeader from the server
//   int32 big-endian   payload length, 0 = no payload
//   payload bytes      from the client: the service's body as its Send was given it (BatchRequest of a game
//                      service, BaseReq of the user service), never compressed; from the server: BatchResponse /
//                      BaseResp, gzipped (NetworkUtils.Compress) when the reply header says compressed, which
//                      the server may only do when the request header said supportsCompression (cleared here
//                      when useCompression is off)
//
// A reply answers the request whose header tokenid it repeats. A frame with both lengths 0 is a keep-alive: the
// client sends one after keepAliveTimer ms without writing and the server answers with the same, so that a
// connection silent for soReadTimeout ms is taken as lost. Sockets are served on worker threads; connection
// changes and replies reach the listeners on the main thread, from a MonoBehaviour's Update.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using pelvotro.network.proto;
using UnityEngine;

namespace pelvotro.network
{
	/// <summary>
	/// On the writer thread, calls move from outgoing (unsent, first in first out) to awaiting
	/// (written, keyed by tokenid). They leave awaiting on a reply, a timeout, Cancel or the end of
	/// the connection, and every status change and listener callback runs on the main thread.
	/// </summary>
	public class SANetwork : INetwork
	{
		/// <summary>
		/// Largest header or payload that ReadBlock accepts: 64 × 1024 × 1024 = 67,108,864 bytes;
		/// anything bigger, or negative, ends the connection.
		/// </summary>
		const int MaxFrameBytes = 64 * 1024 * 1024;

		public static INetwork Create(NetworkConfiguration config)
		{
			return new SANetwork(config);
		}

		class Call : INetworkCall
		{
			public SANetwork network;
			public ClientServerMessageHeader header;
			public byte[] payload;
			public INetworkResponseListener listener;
			public long deadline;

			public NetworkCallStatus Status { get; set; }

			/// <summary>
			/// Status becomes CANCELLED even if a reply or failure is already posted; those posted
			/// actions act only on New calls, so they then do nothing.
			/// </summary>
			public void Cancel()
			{
				network.Remove(this);
				Status = NetworkCallStatus.CANCELLED;
			}
		}

		class Pump : MonoBehaviour
		{
			public SANetwork network;

			void Update()
			{
				if (network != null)
					network.RunMainThreadActions();
			}
		}

		readonly NetworkConfiguration config;
		readonly object sync = new object();
		readonly List<Call> outgoing = new List<Call>();
		/// <summary>
		/// Keyed by header tokenid, so a call written with a tokenid already in flight overwrites
		/// the earlier entry.
		/// </summary>
		readonly Dictionary<string, Call> awaiting = new Dictionary<string, Call>();
		readonly Queue<Action> mainThread = new Queue<Action>();
		/// <summary>
		/// Set by Send, Close and FlushCallsBlocking to cut short the writer loop's 20 ms wait.
		/// </summary>
		readonly AutoResetEvent wake = new AutoResetEvent(false);
		readonly Stopwatch clock = Stopwatch.StartNew();
		Pump pump;
		/// <summary>
		/// Connection generation: Connect, Close and Lost increment it. Every worker thread carries
		/// the value it started with and quits, or discards its results, once the two differ.
		/// </summary>
		int session;
		Stream stream;
		/// <summary>
		/// Pause sets this only when a connection existed or was being made, so Resume reconnects
		/// only in that case.
		/// </summary>
		bool resumeConnection;

		public ConnectionInfo ConnectionInfo { get; private set; }
		public NetworkListener NetworkListener { get; set; }
		public Action<NetworkErrorType> OnFatalError { get; set; }

		public int NumberOfRequestsInQueue
		{
			get { lock (sync) return outgoing.Count + awaiting.Count; }
		}

		SANetwork(NetworkConfiguration config)
		{
			this.config = config;
			ConnectionInfo = new ConnectionInfo { State = NetworkState.NONE };
			EnsurePump();
		}

		public void Connect()
		{
			EnsurePump();
			if (ConnectionInfo.State != NetworkState.NONE)
				return;

			ConnectionInfo.State = NetworkState.CONNECTING;
			int id;
			lock (sync) id = ++session;
			var thread = new Thread(() => Serve(id)) { IsBackground = true, Name = "SANetwork " + config.host };
			thread.Start();
		}

		public void Disconnect()
		{
			bool wasUp = ConnectionInfo.State != NetworkState.NONE;
			Close();
			if (wasUp && NetworkListener != null)
				NetworkListener.OnNetworkDisconnected();
		}

		public void Pause()
		{
			resumeConnection = ConnectionInfo.State != NetworkState.NONE;
			Close();
		}

		public void Resume()
		{
			if (resumeConnection) {
				resumeConnection = false;
				Connect();
			}
		}

		public void FlushCallsBlocking(float seconds)
		{
			// Busy-waits on the calling thread until the link drops, both queues empty or the
			// budget runs out (0.5 s gives 500 ms). Awaiting shrinks on the reader thread as
			// replies arrive, so this can finish without the main thread running.
			long until = clock.ElapsedMilliseconds + (long)(seconds * 1000f);
			while (ConnectionInfo.State == NetworkState.CONNECTED && NumberOfRequestsInQueue > 0 && clock.ElapsedMilliseconds < until) {
				wake.Set();
				Thread.Sleep(5);
			}
		}

		public INetworkCall Send(ClientServerMessageHeader header, byte[] payload, INetworkResponseListener listener)
		{
			// Clearing the flag on the caller's header keeps the server from gzipping the reply.
			if (!config.useCompression)
				header.supportsCompression = false;

			var call = new Call { network = this, header = header, payload = payload, listener = listener, Status = NetworkCallStatus.New };
			// Queued even with no connection: the next connection writes it, or a failed connect
			// fails it.
			lock (sync) outgoing.Add(call);
			wake.Set();
			return call;
		}

		public void Dispose()
		{
			Close();
			if (pump)
				UnityEngine.Object.Destroy(pump.gameObject);
			pump = null;
		}

		void EnsurePump()
		{
			if (pump)
				return;
			var go = new GameObject("SANetwork");
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<Pump>();
			pump.network = this;
		}

		// Ends the current connection: its calls in flight fail, calls not yet written wait for the next one.
		void Close()
		{
			Stream open;
			List<Call> lost;
			lock (sync) {
				// Bumping session makes the current threads stop and makes their Lost calls return
				// early, so the disconnect is handled once, here.
				session++;
				open = stream;
				stream = null;
				lost = new List<Call>(awaiting.Values);
				awaiting.Clear();
			}
			ConnectionInfo.State = NetworkState.NONE;
			wake.Set();
			if (open != null)
				open.Dispose();
			foreach (var call in lost)
				Fail(call, "connection closed");
		}

		void Remove(Call call)
		{
			lock (sync) {
				outgoing.Remove(call);
				// Removes the awaiting entry only if it still belongs to this call, not to a later
				// call with the same tokenid.
				if (call.header != null && awaiting.TryGetValue(call.header.tokenid, out var found) && found == call)
					awaiting.Remove(call.header.tokenid);
			}
		}

		void Fail(Call call, string why)
		{
			// Only a New call fails, so a call already answered, cancelled or failed keeps its
			// status and is logged once.
			if (call.Status == NetworkCallStatus.New) {
				call.Status = NetworkCallStatus.Failed;
				LogError("Request " + call.header.tokenid + " to " + call.header.service + " failed: " + why);
			}
		}

		void Post(Action action)
		{
			lock (mainThread) mainThread.Enqueue(action);
		}

		void RunMainThreadActions()
		{
			// The lock is taken per action, so actions posted while this runs also run in the same
			// Update; a throwing action is logged and the rest still run.
			while (true) {
				Action action;
				lock (mainThread) {
					if (mainThread.Count == 0)
						return;
					action = mainThread.Dequeue();
				}
				try {
					action();
				} catch (Exception e) {
					UnityEngine.Debug.LogException(e);
				}
			}
		}

		bool IsCurrent(int id)
		{
			lock (sync) return id == session;
		}

		// Worker thread of one connection: connects (with retries), then writes queued calls, keep-alives and
		// times calls out until the connection ends.
		void Serve(int id)
		{
			TcpClient client = null;
			Stream open = null;
			NetworkErrorType failure = NetworkErrorType.CONNECT_FAILED;
			// Tries retryCount + 1 times (retryCount 2 gives three attempts, with retryWaitTime ms
			// before the second and third) and stops early once session moves on.
			for (int attempt = 0; attempt <= Math.Max(0, config.retryCount) && open == null && IsCurrent(id); attempt++) {
				if (attempt > 0)
					Thread.Sleep(config.retryWaitTime);
				try {
					client = new TcpClient();
					// Wait wraps a connect error in an exception whose InnerException the log
					// below unwraps.
					if (!client.ConnectAsync(config.host, config.port).Wait(config.connectionTimeout))
						throw new TimeoutException("no connection within " + config.connectionTimeout + " ms");
					client.NoDelay = true;
					Stream s = client.GetStream();
					if (config.useSsl) {
						// Set before the handshake, so a TCP connection that then fails TLS is
						// reported as SSL_FAILED.
						failure = NetworkErrorType.SSL_FAILED;
						var ssl = new SslStream(s);
						ssl.AuthenticateAsClient(config.host);
						s = ssl;
					}
					// A read that sees nothing for soReadTimeout ms throws in the reader, which
					// then treats the connection as lost.
					s.ReadTimeout = config.soReadTimeout;
					s.WriteTimeout = config.soWriteTimeout;
					open = s;
				} catch (Exception e) {
					Log("Connect to " + config.host + ":" + config.port + " failed (attempt " + (attempt + 1) + "): " + (e.InnerException ?? e).Message);
					if (client != null)
						client.Dispose();
				}
			}

			if (open == null) {
				// Posted so that state and callbacks change on the main thread, and skipped if
				// Close or another Connect came first. Nothing was written on this connection, so
				// only the unsent calls fail.
				Post(() => {
					if (!IsCurrent(id))
						return;
					ConnectionInfo.State = NetworkState.NONE;
					List<Call> unsent;
					lock (sync) {
						unsent = new List<Call>(outgoing);
						outgoing.Clear();
					}
					foreach (var call in unsent)
						Fail(call, "no connection");
					if (OnFatalError != null)
						OnFatalError(failure);
				});
				return;
			}

			lock (sync) {
				// Close ran while connecting: the fresh stream is dropped and never published.
				if (id != session) {
					open.Dispose();
					return;
				}
				stream = open;
			}
			Log("Connected to " + config.host + ":" + config.port);
			Post(() => {
				if (!IsCurrent(id))
					return;
				ConnectionInfo.State = NetworkState.CONNECTED;
				if (NetworkListener != null)
					NetworkListener.OnNetworkConnected();
			});
			new Thread(() => Read(id, open)) { IsBackground = true, Name = "SANetwork reader" }.Start();

			long lastWrite = clock.ElapsedMilliseconds;
			try {
				while (IsCurrent(id)) {
					Call next = null;
					lock (sync) {
						if (outgoing.Count > 0) {
							next = outgoing[0];
							outgoing.RemoveAt(0);
							// No listener, or a listener timeout of 0 or less, means
							// config.responseTimeout is used; the deadline counts from dequeuing,
							// just before the write.
							int timeout = next.listener != null && next.listener.TimeoutMilliseconds > 0 ? next.listener.TimeoutMilliseconds : config.responseTimeout;
							next.deadline = clock.ElapsedMilliseconds + timeout;
							// Registered before the write so that a fast reply finds its call.
							awaiting[next.header.tokenid] = next;
						}
					}
					if (next != null) {
						WriteFrame(open, config.headerExternalizer.GetBytes(next.header), next.payload);
						lastWrite = clock.ElapsedMilliseconds;
						continue;
					}
					if (clock.ElapsedMilliseconds - lastWrite >= config.keepAliveTimer) {
						// A keep-alive is two zero lengths (eight bytes), sent after
						// keepAliveTimer ms without a write.
						WriteFrame(open, null, null);
						lastWrite = clock.ElapsedMilliseconds;
					}
					TimeOutCalls();
					wake.WaitOne(20);
				}
			} catch (Exception e) {
				// A failed write, including a write timeout, ends the connection through Lost.
				Lost(id, e);
			}
		}

		void TimeOutCalls()
		{
			List<Call> late = null;
			lock (sync) {
				long now = clock.ElapsedMilliseconds;
				foreach (var call in awaiting.Values) {
					if (call.deadline <= now)
						(late = late ?? new List<Call>()).Add(call);
				}
				// Removed under the lock so a reply arriving now can't also claim the call; that
				// reply is then logged as answering nothing.
				if (late != null)
					foreach (var call in late)
						awaiting.Remove(call.header.tokenid);
			}
			if (late != null)
				foreach (var call in late)
					Post(() => Fail(call, "no response in time"));
		}

		// Reader thread of one connection: hands each reply to the main thread.
		void Read(int id, Stream from)
		{
			try {
				while (IsCurrent(id)) {
					byte[] headerBytes = ReadBlock(from);
					byte[] payload = ReadBlock(from);
					if (headerBytes.Length == 0 && payload.Length == 0)
						continue;

					var header = config.headerExternalizer.Parse<ServerClientMessageHeader>(headerBytes);
					if (header.compressed && payload.Length > 0)
						payload = NetworkUtils.Decompress(payload);

					Call call;
					lock (sync) {
						if (awaiting.TryGetValue(header.tokenid, out call))
							awaiting.Remove(header.tokenid);
					}
					if (call == null) {
						Log("Reply " + header.tokenid + " answers no request in flight");
						continue;
					}
					var response = new NetworkResponse { header = header, payload = payload.Length > 0 ? payload : null, network = this };
					Post(() => {
						// A call cancelled or timed out after this was posted is not answered.
						if (call.Status != NetworkCallStatus.New)
							return;
						call.Status = NetworkCallStatus.DATA_RECEIVED;
						if (call.listener != null)
							call.listener.OnNetworkResponse(response);
					});
				}
			} catch (Exception e) {
				Lost(id, e);
			}
		}

		void Lost(int id, Exception e)
		{
			List<Call> lost;
			Stream open;
			lock (sync) {
				// Reader and writer can both fail on one connection; only the first to get here
				// handles it, since it advances session.
				if (id != session)
					return;
				session++;
				open = stream;
				stream = null;
				lost = new List<Call>(awaiting.Values);
				awaiting.Clear();
			}
			if (open != null)
				open.Dispose();
			LogError("Connection to " + config.host + ":" + config.port + " lost: " + e.Message);
			Post(() => {
				ConnectionInfo.State = NetworkState.NONE;
				foreach (var call in lost)
					Fail(call, "connection lost");
				if (NetworkListener != null)
					NetworkListener.OnNetworkDisconnected();
			});
		}

		static void WriteFrame(Stream to, byte[] header, byte[] payload)
		{
			int headerLength = header != null ? header.Length : 0;
			int payloadLength = payload != null ? payload.Length : 0;
			// Layout: 4-byte header length, header, 4-byte payload length, payload. For example, a
			// 10-byte header with no payload makes an 18-byte frame.
			var frame = new byte[8 + headerLength + payloadLength];
			Array.Copy(NetworkUtils.intToByteArray(headerLength), 0, frame, 0, 4);
			if (headerLength > 0)
				Array.Copy(header, 0, frame, 4, headerLength);
			Array.Copy(NetworkUtils.intToByteArray(payloadLength), 0, frame, 4 + headerLength, 4);
			if (payloadLength > 0)
				Array.Copy(payload, 0, frame, 8 + headerLength, payloadLength);
			lock (to) {
				to.Write(frame, 0, frame.Length);
				to.Flush();
			}
		}

		static byte[] ReadBlock(Stream from)
		{
			int length = NetworkUtils.byteArrayToInt(ReadExactly(from, 4));
			// Checked before allocating, so a corrupt length can't ask for a huge buffer.
			if (length < 0 || length > MaxFrameBytes)
				throw new InvalidDataException("Bad frame length " + length);
			return ReadExactly(from, length);
		}

		static byte[] ReadExactly(Stream from, int count)
		{
			var bytes = new byte[count];
			for (int read = 0; read < count; ) {
				// Read may return fewer bytes than asked, so this loops; 0 means the peer closed
				// the stream.
				int n = from.Read(bytes, read, count - read);
				if (n <= 0)
					throw new EndOfStreamException("Connection closed by the gateway");
				read += n;
			}
			return bytes;
		}

		// The game's logger is the main thread's: lines from the socket threads reach it on the next frame.
		void Log(string message)
		{
			if (config.logger != null)
				Post(() => config.logger.LogNetwork(message));
		}

		void LogError(string message)
		{
			if (config.logger != null)
				Post(() => config.logger.LogNetworkError(message));
		}
	}
}
