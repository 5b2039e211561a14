/*
 * Checks message framing by round trip: LoopConn captures the bytes PBConn.SendMsgOfTag produces,
 * and Receive feeds them to a second PBConn whose onMsgData passes each complete frame to
 * SessionEventHandler.Dispatch. Bytes of an unfinished frame stay at the front of rbuff, counted
 * by kept, so the next read completes them. LZMAtoolsTests checks that a byte array survives
 * compression and decompression unchanged.
 */
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers;
using UnityEngine;
using Xunit;

/// <summary>
/// Frames as PBConn writes them, read back through PBConn.OnRecv into the game's
/// SessionEventHandler. The ping handler answers through Session.Instance._, whose _send is
/// caught here, so each answer shows which ping reached its OnDispatch.
/// </summary>
[Collection("Engine")]
public class ProtocolTests
{
	/// <summary>Keeps what PBConn would put on the socket.</summary>
	private class LoopConn : PBConn
	{
		public readonly List<byte> written = new List<byte>();

		public override bool Write(byte[] data, int offset, int len)
		{
			written.AddRange(new ArraySegment<byte>(data, offset, len));
			return true;
		}
	}

	private readonly List<MsgPingAns> answers = new List<MsgPingAns>();
	private readonly PBConn receiver = new PBConn();
	private readonly byte[] rbuff = new byte[4096];
	/// <summary>
	/// Number of bytes at the start of rbuff that OnRecv left for a frame not yet complete; the
	/// next Receive copies new bytes right after them.
	/// </summary>
	private int kept;

	public ProtocolTests()
	{
		Session session = new GameObject("Session").AddComponent<Session>();
		// Any reply tagged other than MsgPingAns fails the test here, inside the dispatch.
		session._._send = (tag, msg) => {
			Assert.Equal(MsgDispatch.TagOf(typeof(MsgPingAns)), tag);
			answers.Add((MsgPingAns)msg);
			return true;
		};
		SessionEventHandler handler = new SessionEventHandler(session);
		receiver.onMsgData += (tag, buff, offset, size) => handler.Dispatch(tag, buff, offset, size);
	}

	private static byte[] Frame(double globalTime)
	{
		LoopConn conn = new LoopConn();
		MsgPingReq ping = MsgPingReq.CreateBuilder().SetGlobalTime(globalTime).Build();
		Assert.True(conn.SendMsgOfTag(MsgDispatch.TagOf(typeof(MsgPingReq)), null, ping));
		return conn.written.ToArray();
	}

	/// <summary>Hands bytes to OnRecv as TcpConn does: after the bytes it kept last time.</summary>
	private void Receive(byte[] data, int offset, int count)
	{
		Buffer.BlockCopy(data, offset, rbuff, kept, count);
		// The return value becomes the new kept count: 0 once every frame has been dispatched.
		kept = receiver.OnRecv(rbuff, kept, count);
	}

	[Fact]
	public void PingFrameReachesItsHandler()
	{
		byte[] frame = Frame(1234.5);
		Receive(frame, 0, frame.Length);

		Assert.Single(answers);
		Assert.Equal(1234.5, answers[0].GlobalTime);
		Assert.Equal(0, kept);
	}

	[Fact]
	public void TwoFramesInOneReadAndASplitFrame()
	{
		List<byte> both = new List<byte>(Frame(1));
		both.AddRange(Frame(2));
		Receive(both.ToArray(), 0, both.Count);
		Assert.Equal(new double[] { 1, 2 }, answers.ConvertAll(a => a.GlobalTime));

		byte[] third = Frame(3);
		// With only 3 bytes of the third frame there is no dispatch, and all 3 bytes stay kept.
		Receive(third, 0, 3);
		Assert.Equal(2, answers.Count);
		Assert.Equal(3, kept);

		// The remaining bytes land after the 3 kept ones, completing the frame.
		Receive(third, 3, third.Length - 3);
		Assert.Equal(new double[] { 1, 2, 3 }, answers.ConvertAll(a => a.GlobalTime));
		Assert.Equal(0, kept);
	}
}

[Collection("Engine")]
public class LZMAtoolsTests
{
	[Fact]
	public void ArrayCompressedThenDecompressedComesBackWhole()
	{
		byte[] text = System.Text.Encoding.UTF8.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("race and date, ", 200)));
		byte[] packed = LZMAtools.CompressByteArrayToLZMAByteArray(text);
		// Two hundred repeats of one phrase compress well, so the packed array must be shorter.
		Assert.True(packed.Length < text.Length);

		GameObject tools = new GameObject("LZMAtools");
		try
		{
			Assert.Equal(text, tools.AddComponent<LZMAtools>().DecompressLZMAByteArrayToByteArray(packed));
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(tools);
		}
	}
}
