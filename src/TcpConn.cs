/*
 * Wraps a TcpClient whose asynchronous connect, DNS and read callbacks only record events under a
 * lock, as counters of connects, failures, disconnects and received bytes. Update, which reads
 * Unity's Time and so runs in the frame loop, drains those counters and raises the matching
 * delegates. It also passes received bytes to onRecv and starts the next read. Received bytes
 * collect in one 512 KB buffer, and offset counts the unconsumed bytes the handler left at its
 * start. A connection with no data for 600 seconds is treated as disconnected.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using UnityEngine;

public class TcpConn
{
	public class ConnCtx {
	   	public string hostname;
	   	public int port;
   	}
	public delegate void OnConnectFailT();
	public OnConnectFailT onConnectFail;
	public delegate void OnConnectedT(System.Net.Sockets.TcpClient cli);
	public OnConnectedT onConnected;
	public delegate void OnDisconnectedT();
	public OnDisconnectedT onDisconnected;
	public delegate void OnSendFailT();
	public OnSendFailT onSendFail;
	public delegate int OnRecvT(byte[] rbuff, int pos, int nRead);
	public OnRecvT onRecv;
	
	private System.Net.Sockets.TcpClient tcpCli;
	
	/// <summary>
	/// Fixed capacity: if leftover unparsed data fills it, Update counts a disconnect.
	/// </summary>
	private byte[] rbuff = new byte[512*1024];
	private volatile int offset = 0;
	
	private volatile bool bConnecting;
	private volatile int nConnected;
	private volatile int nConnectFail;
	private volatile int nDisconnected;
	private volatile int nRecv;
	private object _lock = new object();
	private float lastRecvTime = Time.time;
	
	
	public TcpConn() {}
	~TcpConn() {
		Disconnect();
	}
	
	public virtual void Disconnect() {
		lock(_lock) {
			if(tcpCli != null) {
				// The event is only counted here and raised later by Update.
				++nDisconnected;
				if(tcpCli.Connected && tcpCli.GetStream() != null)
					tcpCli.GetStream().Close();
				else
					tcpCli.Close();
				tcpCli = null;
			}
		}
	}
	private void InitData() {
		lock(_lock) {
			offset = 0;
			nConnected=0;
			nConnectFail=0;
			nDisconnected=0;
			nRecv=0;
		}
	}
	
	public virtual bool ReqConnect(string hostname, int port) {
		lock(_lock) {
			Session.lastState = "ReqConnect:" + hostname + ":" + port;
			ConnCtx ctx = new ConnCtx();
			ctx.hostname = hostname;
			ctx.port = port;
			
            // 在连接结束前 不要重构会对象
            if (tcpCli == null) {
                tcpCli = new System.Net.Sockets.TcpClient();
            	tcpCli.NoDelay = true;
            	tcpCli.SendBufferSize = 0;
			}
            // Returns true only when already connected. A newly started attempt returns false, and
            // success arrives later through onConnected from Update.
            if (tcpCli.Connected) {
				return true;
			}
            // bConnecting blocks a second attempt while one is in flight. ConnectComplete clears
            // it, and so does a DNS failure.
            if (!bConnecting) {
				bConnecting = true;
				InitData();
	            IAsyncResult ia;
	            IPAddress ipAddres=null;
                //第一步,先判断该IP或域名是否可用:
                if (IPAddress.TryParse(hostname, out ipAddres)) {
	                ia = tcpCli.BeginConnect(ipAddres, port, ConnectComplete, ctx);
	            } else {
                    //第二步：如果该主机名字（域名）可用，先进行域名的解析，再尝试连接，这里使用异步方式：
                    //需要说明：进行域名解析时使用同步方式总能获得一定的IP,不过也可以使用异步方式，道理是一样的。
                    ia = Dns.BeginGetHostEntry(hostname, DnsComplete, ctx);                    
                }
				
				if(ia == null) {
					OnConnectFail();
				}
			}
		}
		return false;
	}
	
	public virtual bool IsConnected() {
		lock(_lock) {
			return tcpCli != null && tcpCli.Connected;
		}
	}
	
	public virtual void OnConnected(TcpClient cli) {
		lock(_lock) {
			lastRecvTime = Time.time;
			if(onConnected != null) {
				onConnected(cli);
			}
			// The first read starts at offset, which InitData set to 0 for this connection.
			tcpCli.GetStream().BeginRead(rbuff, offset, rbuff.Length - offset, ReadComplete, null);
		}
	}
	public virtual void OnConnectFail() {
		lock(_lock) {
			if(onConnectFail != null) {
				onConnectFail();
			}
		}
	}
	public virtual void OnSendFail() {
		lock(_lock) {
			if(onSendFail != null) {
				onSendFail();
			}
		}
	}
	public virtual void OnDisconnected() {
		lock(_lock) {
			if(onDisconnected != null) {
				onDisconnected();
			}
		}
	}
	
    /// <summary>
    /// Runs on a DNS callback thread. A resolution error is counted as a connect failure and clears
    /// bConnecting.
    /// </summary>
    private void DnsComplete(IAsyncResult ar)
	{
		lock(_lock) {
	        //第三步：域名解析完毕后的操作：
	        IPHostEntry he;
	        try {
	            he = Dns.EndGetHostEntry(ar);//获取解析后的IP列表，里边包含多个IP,还有该域名的其它信息
	        } catch(Exception) {
	            ++nConnectFail;
	            bConnecting = false;
	            return;
	        }
	        ConnCtx ctx = ar.AsyncState as ConnCtx;
	        //第四步：这里取IP列表中的第一个IP来进行测试(一般第一个IP都是有效的)：
	        if (he.AddressList.Length == 0) {
	            OnConnectFail();
	        }
	        // Passing the whole address list lets BeginConnect try each resolved address.
	        IAsyncResult ia = tcpCli.BeginConnect(he.AddressList, ctx.port, ConnectComplete, ctx);
	        if(ia == null) {
				OnConnectFail();
			}
        }
    }

    private void ConnectComplete(IAsyncResult ar)
	{
		lock(_lock) {
			try {
				if(tcpCli != null) {
		            tcpCli.EndConnect(ar);
		            if(tcpCli.Connected) {
		            	tcpCli.NoDelay = true;
						++nConnected;
		            } else {
						++nConnectFail;
		            }
		        }
	        } catch(Exception) {
				++nConnectFail;
	        }
        	// Cleared whether or not the connect succeeded, so a later ReqConnect can try again.
        	bConnecting = false;
        }
    }
	
	public virtual bool Write(byte[] data, int pos, int len) {
		lock(_lock) {
			try {
				// The write is synchronous and holds the lock until the stream accepts the data.
				tcpCli.GetStream().Write(data, pos, len);
				return true;
	        } catch(Exception) {
				OnSendFail();
				// 相当于马上断线
				if(tcpCli != null) {
					if(tcpCli.Connected && tcpCli.GetStream() != null)
						tcpCli.GetStream().Close();
					else
						tcpCli.Close();
					tcpCli = null;
				}
				return false;
			}			
        }
    }
	
	public virtual void Update() {
		lock(_lock) {
			// Events replay in the order connect, failure, disconnect. A failure or disconnect in
			// the same pass closes and drops the client.
			while(nConnected>0) {
				OnConnected(tcpCli);
				--nConnected;
			}
			bool isNeedClose = false;
			while(nConnectFail>0) {
				isNeedClose = true;
				OnConnectFail();
				--nConnectFail;
			}
			
			while(nDisconnected>0) {
				isNeedClose = true;
				OnDisconnected();
				--nDisconnected;
			}
			if(tcpCli != null && isNeedClose) {
				if(tcpCli.Connected && tcpCli.GetStream() != null)
					tcpCli.GetStream().Close();
				else
					tcpCli.Close();
				tcpCli = null;
			}
			
			// Checks the time since the last received data or the last connect. When it passes 600
			// seconds, a disconnect is counted for the next Update.
			if(tcpCli != null && tcpCli.Connected && Time.time - lastRecvTime > 600) {
				// 10分钟都没数据 可能已断线
				++nDisconnected;
				return;
			}
			if(nRecv > 0) {
				lastRecvTime = Time.time;
				// The handler gets offset and the new byte count, and returns the unconsumed bytes
				// it moved to the buffer start. For example, 30 leftover bytes make the next
				// BeginRead write from index 30 with 512*1024-30 bytes free.
				offset = OnRecv(rbuff, offset, nRecv);
				nRecv = 0;
				if(rbuff.Length - offset == 0) {
					// 缓冲区溢出 应该断线
					++nDisconnected;
					return;
				}
				if(tcpCli != null) 
					tcpCli.GetStream().BeginRead(rbuff, offset, rbuff.Length - offset, ReadComplete, null);
			}
		}
	}
	
	public virtual int OnRecv(byte[] rbuff, int offset, int nRead) {
		if(onRecv != null)
			return onRecv(rbuff, offset, nRead);
		return 0;
	}
	
	/// <summary>
	/// Does not start another read itself. Update does that after handing the data on, so only one
	/// read is outstanding at a time.
	/// </summary>
	private void ReadComplete(IAsyncResult ar) {
		lock(_lock) {
			try {
				if(tcpCli != null) {
					int nRead = tcpCli.GetStream().EndRead(ar);
					// A zero-byte read means the peer closed the stream, so it counts as a
					// disconnect.
					if(nRead <= 0) {
						++nDisconnected;
					} else {
						nRecv+=nRead;
					}
				}
			} catch(Exception) {
				++nDisconnected;
			}
		}
	}
}
