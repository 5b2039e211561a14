/** 배틀 버튼 위치 설정(모바일용)  */
public enum BATTLE_BUTTON_PLACEMENT
    {
        //! 기본 설정 값을 따름
        DEFAULT = 0,
        //! 조작 버튼을 떨어뜨려 놓음
        SEPARATE,
        //! 오른손잡이 설정
        RIGHT_HAND,
        //! 왼손잡이 설정
        LEFT_HAND
    };
