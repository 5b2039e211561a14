/*
 * Keeps the text and voice country codes in static fields and writes each one to PlayerPrefs when
 * it is set. Both codes are EN until Initialize runs. Initialize restores the saved codes or
 * derives the text code from the system language, and the voice code defaults to the text code.
 * The setters return whether the value changed, and with restart set, a change disconnects the
 * session and marks it for exit.
 */
using UnityEngine;

public class Locale
{
    static CountryCode c_cc = CountryCode.EN;
    static CountryCode c_vcc = CountryCode.EN;
    static string ccPrefsString = "COUNTRY_CODE";
    static string vccPrefsString = "VOICE_COUNTRY_CODE";

    public static void Initialize()
    {
        // A stored choice wins over the system language. Languages other than Korean, Japanese and
        // Chinese fall back to EN.
        if (PlayerPrefs.HasKey(ccPrefsString))
        {
            // Goes through SetCountryCode, which writes the same value back to PlayerPrefs.
            SetCountryCode((CountryCode)PlayerPrefs.GetInt(ccPrefsString));
        }
        else
        {
            switch (Utility.GetApplicationSystemLanguage())
            {
                case SystemLanguage.Korean:
                    {
                        SetCountryCode(CountryCode.KR);
                        break;
                    }
                case SystemLanguage.Japanese:
                    {
                        SetCountryCode(CountryCode.JP);
                        break;
                    }
                case SystemLanguage.Chinese:
                    {
                        SetCountryCode(CountryCode.CN);
                        break;
                    }
                default:
                    {
                        SetCountryCode(CountryCode.EN);
                        break;
                    }
            }
        }

        if (PlayerPrefs.HasKey(vccPrefsString))
        {
            SetVoiceCountryCode((CountryCode)PlayerPrefs.GetInt(vccPrefsString));
        }
        else
        {
            // Runs after the text code is settled, so a first launch on a Japanese system also
            // gets a JP voice code.
            SetVoiceCountryCode(c_cc);
        }
    }

    #region Code

    public static bool SetCountryCode(CountryCode _cc, bool restart = false)
    {
        CountryCode oldCc = c_cc;

        c_cc = _cc;

        // Written even when the value is unchanged, so HasKey is true after any call and the next
        // Initialize takes the stored branch.
        PlayerPrefs.SetInt(ccPrefsString, (int)c_cc);

        if (restart && oldCc != c_cc)
        {
            Session.Instance.Disconnect();
            Session.Instance.curState = Session.SN_State.Exit;
        }

        return oldCc != c_cc;
    }

    public static bool SetVoiceCountryCode(CountryCode _vcc, bool restart = false)
    {
        CountryCode oldVcc = c_vcc;

        c_vcc = _vcc;

        PlayerPrefs.SetInt(vccPrefsString, (int)c_vcc);

        if (restart && oldVcc != c_vcc)
        {
            Session.Instance.Disconnect();
            Session.Instance.curState = Session.SN_State.Exit;
        }

        return oldVcc != c_vcc;
    }

    public static bool SetBothCountryCode(CountryCode _cc, CountryCode _vcc, bool restart = false)
    {
        CountryCode oldCc = c_cc, oldVcc = c_vcc;

        c_cc = _cc;
        PlayerPrefs.SetInt(ccPrefsString, (int)c_cc);
        c_vcc = _vcc;
        PlayerPrefs.SetInt(vccPrefsString, (int)c_vcc);

        // Returns true if either code changed. For example, an unchanged text code with a new
        // voice code still returns true.
        return oldCc != c_cc || oldVcc != c_vcc;
    }

    public static CountryCode GetCountryCode()
    {
        return c_cc;
    }

    public static CountryCode GetVoiceCountryCode()
    {
        return c_vcc;
    }

    public static int GetStringContainsCC(string str)
    {
        // Tests enum values 0 to 4 in order and returns the number of the first whose name ends
        // str. Returns -1 if none match, and a null str throws.
        for (int i = 0; i < 5; i++)
        {
            if (str.EndsWith(((CountryCode)i).ToString()))
                return i;
        }
        return -1;
    }
#endregion Code
}
