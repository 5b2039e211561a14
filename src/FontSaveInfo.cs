/** 폰트 정보를 가지는 Class(FontSaveDB 에서 사용) */
[System.Serializable]
public class FontSaveInfo
{
    /** 폰트 명 */
    public string fontName;
    /** 크기 */
    public int fontSize;
    /** 스타일 */
    public int fontStyle;
}
