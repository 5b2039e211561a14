using Google.ProtocolBuffers;

/// <summary>
/// The names the game also sends under: Session.Send, and the session's connection (Connection,
/// connection, Client, client), all of them the dispatcher that sends once logged in.
/// </summary>
public static class SessionExtensions
{
	extension(Session session)
	{
		public MsgDispatch Connection => session._;
		public MsgDispatch connection => session._;
		public MsgDispatch Client => session._;
		public MsgDispatch client => session._;

		public bool Send(IMessageLite msg)
		{
			return session._.Send(msg);
		}
	}
}
