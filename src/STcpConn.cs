/*
 * Puts a key handshake and an optional byte-stream cipher between TcpConn and subclasses. After
 * connecting, the first 128 received bytes form the server key. Once they have all arrived, the
 * subclass's OnConnected runs, and the first Write sends a random 128-byte client key ahead of any
 * payload. The two keys are XORed into a 64-byte send key and a 64-byte receive key.
 * cipherData.state goes 0 idle, 1 reading the server key, 2 server key complete, 3 client key
 * sent.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;

public class STcpConn
{
	private TcpConn tcpConn;
	private System.Net.Sockets.TcpClient tcpCli;
	
	private CipherData cipherData = new CipherData();

	public virtual void Disconnect() {
		tcpConn.Disconnect();
	}
	
	public virtual bool ReqConnect(string hostname, int port) {
		return tcpConn.ReqConnect(hostname, port);
	}
	
	public virtual bool IsConnected() {
		if(!tcpConn.IsConnected())
			return false;
		return true;
	}

	public STcpConn():base() {
		tcpConn = new TcpConn();
		tcpConn.onConnected += new TcpConn.OnConnectedT(_OnConnected);
		tcpConn.onConnectFail += new TcpConn.OnConnectFailT(_OnConnectFail);
		tcpConn.onSendFail += new TcpConn.OnSendFailT(_OnSendFail);
		tcpConn.onDisconnected += new TcpConn.OnDisconnectedT(_OnDisconnected);
		tcpConn.onRecv += new TcpConn.OnRecvT(_OnRecv);
	}
	~STcpConn() {
		Disconnect();
		tcpConn.onConnected -= new TcpConn.OnConnectedT(_OnConnected);
		tcpConn.onConnectFail -= new TcpConn.OnConnectFailT(_OnConnectFail);
		tcpConn.onSendFail -= new TcpConn.OnSendFailT(_OnSendFail);
		tcpConn.onDisconnected -= new TcpConn.OnDisconnectedT(_OnDisconnected);
		tcpConn.onRecv -= new TcpConn.OnRecvT(_OnRecv);
	}

	public virtual void OnConnected(System.Net.Sockets.TcpClient cli) {}
	public virtual void OnConnectFail() {}
	/// <summary>
	/// A send failure or disconnect sets the cipher state to 0, so Write refuses data until a new
	/// connection finishes the handshake.
	/// </summary>
	public virtual void OnSendFail() {
		cipherData.End();
		tcpCli = null;
	}
	public virtual void OnDisconnected() {
		cipherData.End();
		tcpCli = null;
	}
    /// <summary>
    /// Only starts the handshake. The subclass's OnConnected is held back until _OnRecv has the
    /// whole server key.
    /// </summary>
    private void _OnConnected(System.Net.Sockets.TcpClient cli) {
		tcpCli = cli;
		// 开始密文握手
		cipherData.Begin();
	}
	private void _OnConnectFail() {
		OnConnectFail();
	}
	private void _OnSendFail() {
		OnSendFail();
	}
	private void _OnDisconnected() {
		OnDisconnected();
	}

	public virtual bool Write(byte[] data, int offset, int len) {
		// 在第一个包前 先发送客户端的16byte密钥
		if(cipherData.state == 2) {
			// MergeKey and state 3 follow only a successful key write. A failed write leaves state
			// at 2 so the next Write sends the key again.
			if(!tcpConn.Write(cipherData.clientkey, 0, cipherData.clientkey.Length))
				return false;
			cipherData.MergeKey();
			cipherData.state = 3;
		}
		if(cipherData.state == 3) 
		{
			// Encoding works in place, so the caller's buffer holds the encoded bytes afterwards.
			cipherData.Encode(data, offset, len);
			return tcpConn.Write(data, offset, len);
		} else {
			// Writes made before the server key is complete are refused and reported as send
			// failures.
			OnSendFail();
			return false;
		}
	}
	
	public virtual void Update() {
		tcpConn.Update();
	}
	
	public virtual int OnRecv(byte[] rbuff, int offset, int nRead) {
		return 0;
	}
    private int _OnRecv(byte[] rbuff, int offset, int nRead) {
		// 先填满网络过来的16byte密钥
		if(cipherData.state == 1) {
			// Fill takes at most the bytes still missing from the 128-byte key. For example, if
			// 100 bytes arrive and then 50, the second call takes 28 and leaves 22 payload bytes.
			int fillLen = cipherData.Fill(rbuff, offset, nRead);
			offset+= fillLen;
			nRead-=fillLen;
			if(cipherData.state == 2) {
				OnConnected(tcpCli);
				if(nRead == 0)
					return 0;
				// 密钥后的数据移到缓冲区开头 OnRecv从开头解析
				Buffer.BlockCopy(rbuff, offset, rbuff, 0, nRead);
				offset = 0;
			}
			// 仍然没有填满 等下次recv
			if(cipherData.state == 1)
				return offset;
		}
		
		if(cipherData.state == 2 || cipherData.state == 3) {
			cipherData.Decode(rbuff, offset, nRead);
			return OnRecv(rbuff, offset, nRead);
		}
		// Reached when data arrives in state 0, for example after End.
		throw new Exception("unexcepted OnRecv state : " + cipherData.state + " : " + offset + " : " + nRead);
	}
	
	/// <summary>
	/// Holds the handshake keys and the rolling encode and decode keys for one connection. Its
	/// state field drives both Write and _OnRecv.
	/// </summary>
	private class CipherData {
		private static readonly RandomNumberGenerator rng = RandomNumberGenerator.Create();
		private byte[] serverkey = new byte[128];
		public byte[] clientkey = new byte[128];
		private byte[] encKey = new byte[64];
		private byte[] decKey = new byte[64];
		private int idxEnc;
		private int idxDec;
		private int hlen;
		
		public int state;
		public bool bCipher;
		
		public CipherData() {
		}
		
		public int Fill(byte[] data, int offset, int len) {
			if(len>128-hlen)
				len=128-hlen;
			System.Buffer.BlockCopy(data, offset, serverkey, hlen, len);
			hlen+=len;
			
			if(hlen == 128) {
				// XORs all 128 server-key bytes together. An odd result turns the cipher on; an
				// even one sends and receives bytes unchanged.
				bCipher = (checksum(serverkey, 128)&1)!=0;
				rng.GetBytes(clientkey);
				state=2;
			}
			return len;
		}
		
		public byte checksum(byte[] data, int len) {
			byte value = 0;
			for(int i=0; i<len; ++i)
				value^=data[i];
			return value;
		}
		public void MergeKey() {
			encKey = new byte[64];
			decKey = new byte[64];
			for(int i=0; i<64; ++i) {
				// The first halves of the keys make the send key and the second halves make the
				// receive key.
				encKey[i]=(byte)(serverkey[i]^clientkey[i]);
			}
			for(int i=0; i<64; ++i) {
				decKey[i]=(byte)(serverkey[64+i]^clientkey[64+i]);
			}
			idxEnc = 0;
			idxDec = 0;
		}
		
		public void Encode(byte[] data, int offset, int len) {
			if(!bCipher)
				return;
			for(int i=0; i<len; ++i) {
				// Each encoded byte replaces the key byte it used, so the key stream depends on
				// all earlier output. Both sides must process the same bytes in the same order to
				// stay in step.
				data[offset+i] ^= encKey[idxEnc];
				encKey[idxEnc] = data[offset+i];
				idxEnc = (idxEnc+1)%64;
			}
		}
		
		public void Decode(byte[] data, int offset, int len) {
			if(!bCipher)
				return;
			for(int i=0; i<len; ++i) {
				// 利用前次的原数据修改
				byte newKeyData = decKey[idxDec];
				// Stores the incoming, still encoded byte as the next key byte, matching what
				// Encode stored on the sending side.
				decKey[idxDec] = data[offset+i];
				data[offset+i] ^= newKeyData;
				idxDec = (idxDec+1)%64;
			}
		}
		
		public void Begin() {
			hlen = 0;
			state = 1;
			bCipher = false;
			// New arrays keep key bytes from the previous connection out of the new handshake.
			serverkey = new byte[128];
			clientkey = new byte[128];
		}
		public void End() {
			state = 0;
		}
	}
}
