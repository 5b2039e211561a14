/*
 * Gives one polling interface over either Unity's WWW or the socket-based WGet, chosen at
 * construction; exactly one of them is set until Dispose, and every property forwards to it.
 */
using System;
using UnityEngine;
using AlterWWW;

public class WWWWrapper : IDisposable
{
	private AlterWWW.WGet wget;
	public WWWWrapper(bool isUseWGet, string url)
	{
		if(isUseWGet)
		{
			www = null;
			wget = new WGet(url);
		}
		else
		{
			www = new WWW(url);
			wget = null;
		}	
	}
	
	public virtual void Dispose()
	{
		if(null != www)
		{
			www.Dispose();
			www = null;
		}
		
		if(null != wget)
		{
			wget.Dispose();
			wget = null;
		}
	}
	
	public bool isDone
	{
		get
		{
			if(null != www)
			{
				return www.isDone;
			}
			else if(null != wget)
			{
				return wget.isDone;
			}
			
			// After Dispose both are null, so each property returns a fixed fallback.
			return false;
		}
			
	}

	
	public string error
	{	
		get
		{
			if(null != www)
			{
				return www.error;
			}
			else if(null != wget)
			{
				return wget.error;
			}
			
			return string.Empty;
		}
			
	}
	
	public byte[] bytes
	{	
		get
		{
			if(null != www)
			{
				return www.bytes;
			}
			else if(null != wget)
			{
				return wget.bytes;
			}
			
			return null;
		}
			
	}
	
	public long contentLength
	{	
		get
		{
			if(null != www)
			{
				string len;
				long total;
				// Uses the Content-Length response header when present and numeric, otherwise the
				// byte count once done, else 0.
				if(null != www.responseHeaders && www.responseHeaders.TryGetValue("CONTENT-LENGTH", out len) && long.TryParse(len, out total))
				{
					return total;
				}
				return www.isDone ? www.bytes.Length : 0;
			}
			else if(null != wget)
			{
				return wget.contentLength;
			}
			
			return 0;
		}
			
	}
	
	public float progress
	{	
		get
		{
			if(null != www)
			{
				return www.progress;
			}
			else if(null != wget)
			{
				return wget.progress;
			}
			
			return 0.0f;
		}
			
	}
	
	private WWW www = null;
}
