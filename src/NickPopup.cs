/*
 * Runs a nickname entry popup. The OK button is enabled only while the typed text is between
 * minLenNick and maxLenNick characters long. On OK, the name is checked against a forbidden list
 * and a local character filter, and only then is the server asked whether it is available. If that
 * check answers 1, a confirm dialog opens and its left button sends the set-nickname request; a
 * set answer of 1 marks the tutorial step done and closes the popup. In both replies 1001 shows
 * the duplicate message and any other code the generic error.
 */
using System;
using UnityEngine;
using System.Text;
using System.Globalization;


public class NickPopup : Popup
{
    // Title   제목
    public static int minLenNick = 3;
    public static int maxLenNick = 12;

    public UILabel titleLabel;

    // Info    설명
    public GameObject   infoLabel1GO;
    public GameObject   infoLabel2GO;
    public UILabel      infoLabel;
    public UILabel      errorLabel;
    public UILabel      lengthLabel;
    public UILabel      regulrationLabel;
    public UILabel      changeNotiLabel;

    public UIInput input;
    public UILabel inputLabel;

    public GameObject okBtn;

    void Start()
    {
    }

    public override void Open()
    {
        // Sets the OK button from text the label already holds, so a popup reopened with leftover
        // text starts in a matching state.
        if(inputLabel.text.Length < minLenNick || maxLenNick < inputLabel.text.Length)
        {
            okBtn.SetActive(false);
        }
        else
        {
            okBtn.SetActive(true);
        }

        titleLabel.text = GameData.Instance.GetGameText("nickname_popup_type_title");

        infoLabel1GO.SetActive(true);
        infoLabel2GO.SetActive(false);
        infoLabel.text = GameData.Instance.GetGameText("nickname_popup_type_info");
        errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
        lengthLabel.text = GameData.Instance.GetGameText("nickname_popup_type_length");
        regulrationLabel.text = GameData.Instance.GetGameText("nickname_popup_type_regulration");
        changeNotiLabel.text = GameData.Instance.GetGameText("NickPopup_ChangeNotification");

        // Both handlers are added on every Open and removed only in OnDestroy.
        GameEvent.onSetNicknameAns += OnSetNicknameAns;
        GameEvent.onNicknameAvailableCkeckAns += OnNicknameAvailableCkeckAns;
    }

    void OnDestroy()
    {
        GameEvent.onSetNicknameAns -= OnSetNicknameAns;
        GameEvent.onNicknameAvailableCkeckAns -= OnNicknameAvailableCkeckAns;
    }

    /// <summary>
    /// Handles the server's availability answer, which arrives after OnClickEnter has sent the
    /// request and disabled the OK button.
    /// </summary>
    public void OnNicknameAvailableCkeckAns(MsgNicknameAvailableCkeckAns msg)
    {
        if (msg.Result == 1)
        {
            // Which of two texts fills the second placeholder of the confirm message depends on
            // CommonFunction.HasLastCharacter for the checked name.
            string HasLastStr = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(msg.Name) ? "internal_text_1" : "internal_text_2");
            string text = string.Format(GameData.Instance.GetGameText("popup_confirm_nickname_text"), msg.Name, HasLastStr);

            PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.TEXT,
                                                               GameData.Instance.GetGameText("popup_confirm_nickname_title"),
                                                               text,
                                                               GameData.Instance.GetGameText("popup_common_ok"),
                                                               GameData.Instance.GetGameText("popup_common_cancel"),
                                                               delegate (bool leftBtn)
                                                               {
                                                                   // The left button confirms: it sends
                                                                   // MsgSetNicknameReq for the checked name and shows a
                                                                   // network loading dialog that calls
                                                                   // NetworkTimeout(false) after 10 seconds. OK stays
                                                                   // disabled until OnSetNicknameAns arrives. Cancel
                                                                   // re-enables OK so the player can edit the name and
                                                                   // retry.
                                                                   if (leftBtn)
                                                                   {
                                                                       {
                                                                           MsgSetNicknameReq.Builder req = MsgSetNicknameReq.CreateBuilder();
                                                                           req.SetName(msg.Name);
                                                                           Session.Instance._.Send(req.Build());

                                                                           LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate { GameData.Instance.NetworkTimeout(false); });
                                                                       }
                                                                   }
                                                                   else
                                                                   {
                                                                       okBtn.SetActive(true);
                                                                   }
                                                               },
                                                               Vector3.zero);

            // Keeps the normal info view while the confirm dialog is up.
            infoLabel1GO.SetActive(true);
            infoLabel2GO.SetActive(false);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
        }
        else if (msg.Result == 1001)
        {
            infoLabel1GO.SetActive(false);
            infoLabel2GO.SetActive(true);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_duplicate");
        }
        else
        {
            infoLabel1GO.SetActive(false);
            infoLabel2GO.SetActive(true);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
        }
    }

    /// <summary>
    /// Handles the set-nickname answer and re-enables OK first, whatever the result.
    /// </summary>
    void OnSetNicknameAns(MsgSetNicknameAns msg)
    {
        // 버튼 활성화
        okBtn.SetActive(true);

        if (msg.Result == 1)
        {
            // On success OnClickExit marks the tutorial step DONE and closes the popup; the labels
            // are reset afterwards, so a reused popup starts in its default state.
            OnClickExit();

            infoLabel1GO.SetActive(true);
            infoLabel2GO.SetActive(false);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
        }
        else if (msg.Result == 1001)
        {
            // 중복 된 닉네임 입니다.
            infoLabel1GO.SetActive(false);
            infoLabel2GO.SetActive(true);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_duplicate");
        }
        else
        {
            infoLabel1GO.SetActive(false);
            infoLabel2GO.SetActive(true);
            errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
        }
    }

    /// <summary>
    /// Runs on input change. Text longer than maxLenNick is cut to its first maxLenNick chars, so
    /// 14 chars become the first 12. The result is copied into inputLabel, which every later check
    /// reads.
    /// </summary>
    public void OnUIInput()
    {
        if (maxLenNick < input.text.Length)
        {
            input.text = input.text.Substring(0, maxLenNick);
        }
        inputLabel.text = input.text;

        if(inputLabel.text.Length < minLenNick || maxLenNick < inputLabel.text.Length)
        {
            okBtn.SetActive(false);
        }
        else
        {
            okBtn.SetActive(true);
        }
        
    }

    /// <summary>
    /// Used both by the exit button and by a successful set answer; either way the tutorial step
    /// becomes DONE.
    /// </summary>
    public void OnClickExit()
    {
        GameData.Instance.tutorialStep = EnumCompletion.DONE;
        Close(true);
    }

    /// <summary>
    /// Only the ASCII space matches here; other whitespace is left to the per-character checks in
    /// isValidFormat.
    /// </summary>
    private bool hasSpace(string toCheck)
    {
        foreach (char c in toCheck)
        {
            if (c.ToString().Equals(" "))
            {
                return true;
            }
        }

        return false;
    }

    private bool hasSpecialChar(string toCheck)
    {
        // A name containing any ASCII punctuation listed here is rejected; other characters go on
        // to isValidFormat's per-character checks.
        string[] separators = { "`","~","!","@","#","$","%","^","^","&","*","(",")","-","_","=","+","[","{","]","}","\\","|",";",":","'","\"",",","<",".",">","/","?"};
        foreach (var sep in separators)
        {
            for (int i = 0; i < toCheck.Length; i++)
            {
                if (sep == toCheck[i].ToString())
                    return true;
            }
        }
        return false;
    }

    private bool IsKorean(char ch)
    {
        // 0xAC00–0xD7A3 is the precomposed Hangul syllable block and 0x3131–0x318E the Hangul
        // compatibility jamo block.
        if ((0xAC00 <= ch && ch <= 0xD7A3) || (0x3131 <= ch && ch <= 0x318E))
            return true;
        else
            return false;
    }
    /// <summary>
    /// A name is rejected if it has a space, listed punctuation, a char that is neither letter nor
    /// digit, or a lone Hangul jamo. An empty string passes, since no char is checked.
    /// </summary>
    private bool isValidFormat(string toCheck)
    {
        if (hasSpace(toCheck))
            return false;
        if (hasSpecialChar(toCheck))
            return false;

        foreach (char c in toCheck)
        {
            if (!char.IsLetterOrDigit(c)) // 한글, 숫자, 알파벳 만 가능
                return false;
            if (char.IsWhiteSpace(c)) // 공백만 있는거 블락
                return false;

            // Any char in the lowercase or uppercase letter categories passes, whatever its
            // script.
            if (char.GetUnicodeCategory(c) == UnicodeCategory.LowercaseLetter || char.GetUnicodeCategory(c) == UnicodeCategory.UppercaseLetter) // 영어 소문자, 대문자
                continue;
            if (char.IsDigit(c)) // 숫자
                continue;

            if (char.IsLetter(c)) // 문자
            {
                var s = c.ToString();
                if (s == null) //  빈문자
                    continue;

                UnicodeCategory charCategory = char.GetUnicodeCategory(c);

                // Precomposed syllables split apart under FormD, but compatibility jamo stay
                // unchanged. So "가" (U+AC00) becomes U+1100 U+1161 and is accepted, while "ㄱ"
                // (U+3131) comes back equal to itself and rejects the name.
                if (charCategory == UnicodeCategory.OtherLetter && IsKorean(c))
                {
                    var normalized = s.Normalize(NormalizationForm.FormD);
                    if (normalized.Equals(s)) // 한글에서 UnicodeCategory.OtherLetter면서, 입력값이 나눠지지 않았다면
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Runs the local checks in order: empty text, then length, then the forbidden list, then
    /// format. Only a name that passes all of them is sent for the server availability check.
    /// </summary>
    public void OnClickEnter()
    {
        // Empty input does nothing and shows no error.
        if(inputLabel.text.Length == 0)
        {
            return;
        }

        if (inputLabel.text.Length < minLenNick || maxLenNick < inputLabel.text.Length)
        {
            // An out-of-range length shows no message; instead it focuses the input and selects
            // its text.
            input.isSelected = true;
            input.selectionStart = 0;
            input.selectionEnd = inputLabel.text.Length - 1;
        }
        else
        {
            if (maxLenNick < inputLabel.text.Length)
            {
                inputLabel.text = inputLabel.text.Substring(0, maxLenNick);
            }

            // The forbidden-word check runs before the format check, so a forbidden name gets its
            // own message even when its format is also invalid.
            if (GameData.Instance.IsForbidden(inputLabel.text))
            {
                infoLabel1GO.SetActive(false);
                infoLabel2GO.SetActive(true);
                errorLabel.text = GameData.Instance.GetGameText("nickname_forbidden");
            }
            else
            {
                if (isValidFormat(inputLabel.text))
                {
                    MsgNicknameAvailableCkeckReq.Builder msg = MsgNicknameAvailableCkeckReq.CreateBuilder();
                    msg.SetName(inputLabel.text);
                    Session.Instance._.Send(msg.Build());

                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate { GameData.Instance.NetworkTimeout(false); });

                    // OK stays disabled until an answer handler or the confirm dialog's cancel
                    // re-enables it.
                    okBtn.SetActive(false);
                }
                else
                {
                    infoLabel1GO.SetActive(false);
                    infoLabel2GO.SetActive(true);
                    errorLabel.text = GameData.Instance.GetGameText("nickname_popup_type_error");
                }
            }
        }
    }
}
