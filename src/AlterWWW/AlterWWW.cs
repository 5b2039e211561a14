/*
 * Downloads a file with a plain HTTP/1.1 GET over a raw TCP socket, in two forms. WGet creates a
 * GameObject carrying a WGetBehavior whose Start coroutine runs the request across frames on the
 * main thread; WGet itself only forwards that behavior's properties. AWGetT runs the same request
 * on a thread-pool thread. Both read the status line and headers char by char up to the blank
 * line, accept only status 200, size the body by Content-Length, fill a caller buffer or a new
 * array, and finally set isDone, which callers poll before reading error, progress and bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Collections;

using UnityEngine;

// 유니티에서 제공하는 WWW 클래스의 버그에 대응하기 위해서 대체하는 것을 만듭니다.
namespace AlterWWW
{
	internal class WGet : IDisposable
	{
		private WGetBehavior wgetBehaviorStarted = null;

		//	GET Request를 보냄
		public WGet (string strURL) : this (strURL, null)
		{
		}
		
		//	위와 동일하나, 추가적으로 다운로드가 완료될 버퍼를 제공할 수 있음
		public WGet (string strURL, byte[] buffer)
		{
			// Each WGet gets its own GameObject, named from the URL plus a suffix, so each
			// download has its own coroutine.
			GameObject goWGetDownloader = new GameObject (strURL + "Downloader");

			WGetBehavior instWGetBehaivor = goWGetDownloader.AddComponent<WGetBehavior> () as WGetBehavior;
			if (null != instWGetBehaivor) {
				wgetBehaviorStarted = instWGetBehaivor;

				Uri uri = new Uri (strURL);
				instWGetBehaivor.StartRequest (uri.Host, uri.PathAndQuery, uri.Port, buffer);
			} else {
				UnityEngine.Object.Destroy (goWGetDownloader);
			}
		}
		
		//	리소스를 할당해제
		public virtual void Dispose ()
		{
			// EndRequest drops the buffer reference before the object is destroyed and the forced
			// collections run.
			wgetBehaviorStarted.EndRequest ();
			UnityEngine.Object.Destroy (wgetBehaviorStarted.gameObject);
			wgetBehaviorStarted = null;

			// Collect, wait for finalizers, collect again also reclaims objects released by
			// finalizers run in between.
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			GC.Collect ();
		}
		
		//	다운로드 완료 여부를 얻음
		public bool isDone {
			get { return wgetBehaviorStarted.isDone; }
		}
		
		//	에러
		public string error {
			get { return wgetBehaviorStarted.error; }
		}
		
		//	다운로드 된 바이트
		public byte[] bytes {
			get { return wgetBehaviorStarted.bytes; }
		}
		
		//	데이터의 총 길이
		public long contentLength {
			get { return wgetBehaviorStarted.contentLength; }
		}
		
		//	진행 퍼센트 (0.0 ~ 1.0)
		public float progress {
			get { return wgetBehaviorStarted.progress; }
		}

		
	}
	
	
	internal class WGetBehavior : MonoBehaviour
	{
		public WGetBehavior ()
		{
		}
		
		/// <summary>
		/// Unity runs a Start that returns IEnumerator as a coroutine, so the request advances step
		/// by step across frames.
		/// </summary>
		private IEnumerator Start ()
		{
			return Request ();
		}
		
		public void StartRequest (string strHost, string strURI, int iPort, byte[] bytesBuffer)
		{
			Host = strHost;
			URI = strURI;
			Port = iPort;
			bytes = bytesBuffer;
		}
		
		public void EndRequest ()
		{
			Host = null;
			URI = null;
			Port = 0;
			bytes = null;
		}

		private IEnumerator Request ()
		{
			// Local copies keep the request values even if EndRequest clears the fields while the
			// coroutine is suspended.
			string strHost = Host;
			string strURI = URI;
			int iPort = Port;
			
			// Connection: close makes the server end the stream after the body; spaces in the path
			// become %20, e.g. "/a b.txt" becomes "/a%20b.txt".
			string query = "GET " + strURI.Replace (" ", "%20") + " HTTP/1.1\r\n" + "Host: " + strHost + "\r\n" + 
				"User-Agent: undefined" + "\r\n" + "Connection: close\r\n\r\n";
			
			// Every failure sets error and isDone and stops with yield break; the using blocks
			// still close socket, stream and reader on that exit.
			using (Socket client = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
				// Socket.Connect blocks the main thread until it connects or fails.
				if(!TryConnect(client, strHost, iPort))
				{
					
					error = "TryConnectError";
					isDone = true;
					yield break;
				}
				
				using (NetworkStream networkStream = new NetworkStream (client)) {
					byte[] bytesQuery;
					bytesQuery = Encoding.Default.GetBytes (query);
					if(!TryWrite(networkStream, bytesQuery, 0, bytesQuery.Length))
					{
						error = "TryWriteError";
						isDone = true;
						yield break;
					}
					
					// Gives up the frame between sending the request and reading the reply.
					yield return null;

					using (BinaryReader binaryReader = new BinaryReader (networkStream, Encoding.Default)) {
						StringBuilder sbResponse = new StringBuilder (string.Empty);
						string strLine;
						// Each pass collects one line up to '\r' and then discards the next char,
						// the '\n' of CRLF; the empty line between headers and body ends the loop.
						// ReadChar blocks until data arrives.
						do {
							strLine = string.Empty;
							char ch = '\0';
							while (true) {
								if (!TryReadChar(binaryReader, out ch)) {
									isDone = true;
									error = "TryReadCharError";
									yield break;
								}
								
								if (ch == '\r')
									break;
								strLine += ch;
							}
							if (!TryReadChar(binaryReader, out ch)) {
								isDone = true;
								error = "TryReadCharEndError";
								yield break;
							}
							sbResponse.AppendLine (strLine);
						} while (strLine.Length > 0);
						
						string strResponse = sbResponse.ToString ();
						
						// The status code is the second space-separated token, e.g. "HTTP/1.1 404
						// Not Found" gives "404".
						string strErrorCode = strResponse.Split (new char[]{' '}) [1];
						int iErrorCode = 200;
						if(!int.TryParse(strErrorCode, out iErrorCode))
						{
							error = "TryParseResponseCodeError";
							isDone = true;
							yield break;
						}
						
						//	에러일 경우 메세지 설정
						if (200 != iErrorCode) {
							// For a non-200 status error holds the code text and no body is read;
							// isDone is still set at the end.
							error = strErrorCode;
						}
						else
						{
							//	응답 데이터의 형태에 맞게 데이터를 다운로드 받는다
							Regex re = new Regex (@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
							// The lookbehind takes the digits after "Content-Length:" and one
							// whitespace char; without that header Value is empty and the parse
							// below fails.
							string strContentLength = re.Match (strResponse).Value;
							
							long lContentLength = 0;
							if (!long.TryParse (strContentLength, out lContentLength)) {
								error = "TryParseContentLengthError";
								isDone = true;
								yield break;
							}
							
							long lCurContentLength = 0;
							
							yield return null;
							
							contentLength = lContentLength;
							
							// The body must fit an int-sized length and, when the caller gave a
							// buffer, that buffer; e.g. a 4096-byte buffer with Content-Length
							// 5000 is rejected.
							if (lContentLength > int.MaxValue || (bytes != null && bytes.Length < lContentLength)) {
								error = "InvalidContentLengthError";
								isDone = true;
								yield break;
							}
							
							if (bytes == null) {
								bytes = new byte[lContentLength];
							}
							
							byte[] bytesBufferRead = new Byte[1024 * 10];
							long totalElapsedMilliseconds = 0;
							
							// Each pass reads at most 10 KB and never past Content-Length, e.g.
							// with 3000 bytes left it asks for 3000, so nothing after the body is
							// read.
							while (lCurContentLength < lContentLength) {
								Timer.Start ();
								
								// Poll in SelectRead mode is true when data is waiting or the peer
								// has closed; with no data available that means the stream ended
								// before the full body.
								if (client.Poll (0, SelectMode.SelectRead) && !networkStream.DataAvailable) {
									isDone = true;
									error = "ConnectionClosedError";
									bytesBufferRead = null;
									Timer.Stop();
									yield break;
								}
								
								if (networkStream.DataAvailable) {
									int iRead = 0; 
									int iToRead = (int)Math.Min ((long)bytesBufferRead.Length, lContentLength - lCurContentLength);
									if(!TryRead(networkStream, bytesBufferRead, 0, iToRead, out iRead))
									{
										isDone = true;
										error = "TryReadError";
										bytesBufferRead = null;
										Timer.Stop();
										
										GC.Collect ();
										GC.WaitForPendingFinalizers ();
										GC.Collect ();
										yield break;
									}
									
									Array.Copy (bytesBufferRead, 0, bytes, lCurContentLength, iRead);
									
									lCurContentLength += iRead;
								}
								
								// progress is the fraction received, e.g. 2560 of 10240 bytes
								// gives 0.25.
								progress = ((float)lCurContentLength) / ((float)lContentLength);

								Timer.Stop();

								// Reading time is summed over passes; once the total reaches 30
								// ms, every further pass yields a frame.
								totalElapsedMilliseconds += Timer.ElapsedMilliseconds;
								if(30 <= totalElapsedMilliseconds)
								{
									yield return null;
								}
							}
							bytesBufferRead = null;
							GC.Collect ();
							GC.WaitForPendingFinalizers ();
							GC.Collect ();
							
							yield return null;
						
						}
						
						
					}
				}
			
			}		
			
			// Reached after a full body and after a non-200 status; on success error keeps its
			// default null.
			isDone = true;
			
			yield return null;
		}		
		
		/// <summary>
		/// The Try helpers turn any exception into false because C# forbids yield return inside a
		/// try that has a catch, so the coroutine handles failures outside one.
		/// </summary>
		private bool TryConnect(Socket socket, string host, int port)
		{
			try
			{
				socket.Connect(host, port);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}
		
		private bool TryWrite(NetworkStream networkStream, byte[] buffer, int offset, int size)
		{
			try
			{
				networkStream.Write(buffer, offset, size);
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}
		
		
		private bool TryReadChar(BinaryReader binaryReader, out char ch)
		{
			ch = '\0';
			try
			{
				ch = binaryReader.ReadChar ();

			}
			catch(Exception)
			{
				return false;
			}
			
			return true;
		}
		
		private bool TryRead(NetworkStream networkStream, byte[] buffer, int offset, int size, out int iRead)
		{
			iRead = 0;
			try
			{
				
				iRead = networkStream.Read (buffer, offset, size);
									
			}
			catch(Exception)
			{
				return false;
			}
			
			return true;
		}
		
		public bool isDone { get; private set; }
		
		//	에러
		public string error { get; private set; }
		
		//	다운로드 된 바이트
		public byte[] bytes { get; private set; }
		
		//	데이터의 총 길이
		public long contentLength { get; private set; }
		
		//	진행 퍼센트 (0.0 ~ 1.0)
		public float progress { get; private set; }
		
		private string Host { get; set; }

		private string URI { get; set; }

		private int Port { get; set; }

		private Stopwatch _timer = new Stopwatch ();
		
		private Stopwatch Timer
		{
			get
			{
				return _timer;
			}
		}
		
	}

	/// <summary>
	/// Performs the same request synchronously on a thread-pool thread started from the
	/// constructor; other threads poll isDone and then read the results.
	/// </summary>
	internal class AWGetT : IDisposable
	{
		private string m_strError = string.Empty;
		/// <summary>
		/// Lock object taken when the error text is read.
		/// </summary>
		private object m_errorStringLock = new System.Object ();
		
		//	GET Request를 보냄
		public AWGetT (string strURL)
		{
			Uri uri = new Uri (strURL);
			ThisConstruct (uri.Host, uri.PathAndQuery, uri.Port, null);
		}
		
		//	위와 동일하나, 추가적으로 다운로드가 완료될 버퍼를 제공할 수 있음
		public AWGetT (string strURL, byte[] bytesBuffer)
		{
			Uri uri = new Uri (strURL);
			ThisConstruct (uri.Host, uri.PathAndQuery, uri.Port, bytesBuffer);
		}
		
		public AWGetT (string strHost, string strURI, int iPort)
		{
			ThisConstruct (strHost, strURI, iPort, null);
		}
		
		public AWGetT (string strHost, string strURI, int iPort, byte[] bytesBuffer)
		{
			ThisConstruct (strHost, strURI, iPort, bytesBuffer);
		}
		
		//	리소스를 할당해제
		public virtual void Dispose ()
		{
			Host = null;
			URI = null;
			Port = 0;
			bytes = null;
			
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			GC.Collect ();

		}
		
		//	생성자
		private void ThisConstruct (string strHost, string strURI, int iPort, byte[] bytesBuffer)
		{
			Host = strHost;
			URI = strURI;
			Port = iPort;
			bytes = bytesBuffer;
			
			// The work item may start at once, so all fields are assigned before it is queued.
			ThreadPool.QueueUserWorkItem (new WaitCallback (Request));
		}

		//	쓰레드 함수
		private void Request (System.Object state)
		{
			string strHost = Host;
			string strURI = URI;
			int iPort = Port;
			

			//	쿼리 요청 생성
			string query = "GET " + strURI.Replace (" ", "%20") + " HTTP/1.1\r\n" + "Host: " + strHost + "\r\n" + 
				"User-Agent: undefined" + "\r\n" + "Connection: close\r\n\r\n";
			
			// Here any exception, from connecting, parsing the status or parsing Content-Length,
			// becomes error = e.Message, and the finally sets isDone on every exit, including the
			// early returns.
			try {
				using (Socket client = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)) {
					client.Connect (strHost, iPort);
					
					using (NetworkStream networkStream = new NetworkStream (client)) {
						byte[] bytesQuery;
						bytesQuery = Encoding.Default.GetBytes (query);
						networkStream.Write (bytesQuery, 0, bytesQuery.Length);
						
						using (BinaryReader binaryReader = new BinaryReader (networkStream, Encoding.Default)) {

							StringBuilder sbResponse = new StringBuilder (string.Empty);
							string strLine;
							do {
								strLine = string.Empty;
								char ch = '\0';
								while ((ch = binaryReader.ReadChar ()) != '\r') {
									strLine += ch;
								}
								ch = binaryReader.ReadChar ();
								sbResponse.AppendLine (strLine);
							} while (strLine.Length > 0);
							
							string strResponse = sbResponse.ToString ();
							
							
							string strErrorCode = strResponse.Split (new char[]{' '}) [1];
							int iErrorCode = int.Parse (strErrorCode);
							
							//	에러일 경우 메세지 설정
							if (200 != iErrorCode) {
								error = strErrorCode;
							}

							else {
								//	응답 데이터의 형태에 맞게 데이터를 다운로드 받는다
								Regex re = new Regex (@"(?<=Content-Length:\s)\d+", RegexOptions.IgnoreCase);
								string strContentLength = re.Match (strResponse).Value;
								
								long lContentLength = long.Parse (strContentLength);
								if (lContentLength > int.MaxValue || (bytes != null && bytes.Length < lContentLength)) {
									error = "InvalidContentLengthError";
									return;
								}
								long lCurContentLength = 0;
								
								contentLength = lContentLength;
								
								if (bytes == null) {
									bytes = new byte[lContentLength];
								}
								
								// Same bounded reads as the coroutine, but with a 1 KB buffer and
								// no pauses between passes.
								byte[] bytesBufferRead = new Byte[1024];
								
								while (lCurContentLength < lContentLength) {
									if (client.Poll (0, SelectMode.SelectRead) && !networkStream.DataAvailable) {
										error = "ConnectionClosedError";
										return;
									}
									if (networkStream.DataAvailable) {
										int iToRead = (int)Math.Min ((long)bytesBufferRead.Length, lContentLength - lCurContentLength);
										int iRead = networkStream.Read (bytesBufferRead, 0, iToRead);
										Array.Copy (bytesBufferRead, 0, bytes, lCurContentLength, iRead);
										
										lCurContentLength += iRead;
									}
									progress = ((float)lCurContentLength) / ((float)lContentLength);
								}
							}
							

							
							
						}
					}
				}
				
				return;
			} catch (Exception e) {
				error = e.Message;
				return;
			} finally {
				isDone = true;
			}
		}
		
		//	다운로드 완료 여부를 얻음
		public bool isDone { get; private set; }
		
		//	에러
		public string error {
			get { 
				string strResult;
				lock (m_errorStringLock) {
					strResult = m_strError;
				}
				return strResult;
			}
			
			private set { 
				m_strError = value;
			}
		}
		
		//	다운로드 된 바이트
		public byte[] bytes { get; private set; }
		
		//	데이터의 총 길이
		public long contentLength { get; private set; }
		
		//	진행 퍼센트 (0.0 ~ 1.0)
		public float progress { get; private set; }
		
		private string Host { get; set; }

		private string URI { get; set; }

		private int Port { get; set; }
	}
	

}
