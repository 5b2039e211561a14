// Stand-in for the HSP platform SDK (HSPUtil, HSPMessage, HSPUiLauncher, HSPUiFactory, HSPUiUri): device locale, the terms dialog, push settings and the platform's web screens, which show nothing here.
using System.Collections.Generic;
using System.Globalization;

public class HSPUtil
{
	public interface HSPAlertViewWithToastTermsCB
	{
		void onCheckResult(bool isAgree);
	}

	/// <summary>The two-letter country of the machine's culture, or null when it has none.</summary>
	public static string GetCountryCode()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		if (culture.IsNeutralCulture || string.IsNullOrEmpty(culture.Name))
			return null;
		return new RegionInfo(culture.Name).TwoLetterISORegionName;
	}

	public static string GetSystemLanguageCode()
	{
		string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
		return code == "iv" ? "en" : code;
	}

	/// <summary>No terms dialog can be shown on this machine, so nobody answers it: the callback is not called.</summary>
	public static void AlertViewWithToastTerms(HSPAlertViewWithToastTermsCB callback)
	{
	}
}

/// <summary>The terms-dialog answer as the game's callbacks name it.</summary>
public interface HSPAlertViewWithToastTermsCB : HSPUtil.HSPAlertViewWithToastTermsCB
{
}

public class HSPMessage
{
	public interface HSPSetPushNotificationCB
	{
		void OnPushNotificationSet(HSPResult result);
	}

	/// <summary>There are no push messages here; the setting is accepted.</summary>
	public static void SetPushNotification(bool on, HSPSetPushNotificationCB callback)
	{
		if (callback != null)
			callback.OnPushNotificationSet(new HSPResult());
	}
}

public class HSPUiUri
{
	readonly string name;
	readonly Dictionary<string, string> parameters = new Dictionary<string, string>();

	public HSPUiUri(string name)
	{
		this.name = name;
	}

	public void SetParameter(string key, string value)
	{
		parameters[key] = value;
	}
}

public class HSPUiFactory
{
	public static HSPUiUri GetUiUri(string name)
	{
		return new HSPUiUri(name);
	}
}

public class HSPUiLauncher
{
	public interface HSPUiEventListener
	{
		void OnShow();
		void OnHide();
		void OnClose();
	}

	static readonly HSPUiLauncher instance = new HSPUiLauncher();
	readonly List<HSPUiEventListener> listeners = new List<HSPUiEventListener>();

	public static HSPUiLauncher GetInstance()
	{
		return instance;
	}

	public void AddUiEventListener(HSPUiEventListener listener)
	{
		if (listener != null && !listeners.Contains(listener))
			listeners.Add(listener);
	}

	/// <summary>The platform's web screens cannot be shown on this machine: nothing opens.</summary>
	public void Launch(HSPUiUri uri)
	{
	}
}
