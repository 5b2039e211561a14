/*
 * Frames protobuf messages over the encrypted connection and splits received bytes back into
 * messages. Each outgoing frame is a varint tag and a varint body size, followed by an optional
 * MsgHead and the message. The connection callbacks call the optional delegates first and then the
 * base class, except OnDisconnected, which skips the base. OnRecv passes each complete frame to
 * onMsgData and returns how many unconsumed bytes it left at the start of the buffer.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Google.ProtocolBuffers;


public class PBConn : STcpConn
{
	public delegate void OnMsgData_t(int tag, byte[] buff, int offset, int size);
	public OnMsgData_t onMsgData;
	public delegate void OnConnectedT(System.Net.Sockets.TcpClient cli);
	public OnConnectedT onConnected;
	public delegate void OnConnectFailT();
	public OnConnectFailT onConnectFail;
	public delegate void OnSendFailT();
	public OnSendFailT onSendFail;
	public delegate void OnDisconnectedT();
	public OnDisconnectedT onDisconnected;
	private StringBuilder hline = new StringBuilder();
	private byte[] sendbuff = new byte[4096];

	public PBConn():base()
	{
	}

	public override void OnConnected(System.Net.Sockets.TcpClient cli)
	{
		if(onConnected != null) {
			onConnected(cli);
		}
		base.OnConnected(cli);
	}
	public override void OnConnectFail()
	{
		if(onConnectFail != null) {
			onConnectFail();
		}
		base.OnConnectFail();
	}
	public override void OnSendFail()
	{
		if(onSendFail != null) {
			onSendFail();
		}
		base.OnSendFail();
	}
	public override void OnDisconnected()
	{
		if(onDisconnected != null) {
			onDisconnected();
		}
	}

	public bool SendMsgOfTag(int tag, MsgHead head, IMessageLite msg) {
		MemoryStream ms = new MemoryStream();
		CodedOutputStream output = CodedOutputStream.CreateInstance(ms);
		// The size covers both head and body; the head's own length is not written on its own.
		int msgSize = ((head == null) ? 0 : head.SerializedSize) + msg.SerializedSize;
		output.WriteInt32NoTag( tag );
		output.WriteInt32NoTag( msgSize );
		if (head != null)
			head.WriteTo(output);
		msg.WriteTo(output);
		output.Flush();
		
		// GetBuffer can be longer than the data written, so only ms.Length bytes are sent.
		return Write(ms.GetBuffer(), 0, (int)ms.Length);
	}
	public override int OnRecv(byte[] rbuff, int offset, int nRead) {
		int dataSize = offset + nRead;
		MsgStream stream;
		int tag = 0;
		int size = 0;
		int pos;
		int nextMsgDataPos = 0;

		// TCP粘包
		offset = dataSize;
		// offset starts as the full data size. If no frame completes, nextMsgDataPos stays 0 and
		// every byte is kept for the next read.
		while(nextMsgDataPos < dataSize) 
		{
			stream = new MsgStream(rbuff, nextMsgDataPos, dataSize-nextMsgDataPos);
			if(!stream.ReadInt32(ref tag))
				break;
			if(!stream.ReadInt32(ref size))
				break;
			// A size outside the stream's bounds stops parsing and leaves the partial frame for a
			// later call.
			if(size<0 || size>stream.GetSize())
				break;
			pos = stream.GetPos();
			if(this.onMsgData != null)
			    this.onMsgData(tag, rbuff, pos, size);
			nextMsgDataPos = pos + size;
		}
		
		if(nextMsgDataPos > dataSize) {
		} else if(nextMsgDataPos == dataSize)
			offset = 0;
		else if(nextMsgDataPos != 0) {
			// Example: with 100 bytes and one 60-byte frame consumed, the last 40 bytes move to
			// index 0 and 40 is returned as the next read offset.
			offset = dataSize - nextMsgDataPos;
			Buffer.BlockCopy(rbuff, nextMsgDataPos, rbuff, 0, offset);
		}
		return offset;
	}
}
