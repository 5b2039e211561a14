/** 배틀 모드 */
public enum BATTLE_MODE
{
  /** 시나리오 */
  SCENARIO = 0,
  SINGLE = SCENARIO,
  /** 서바이벌 */
  SURVIVAL,
  /** 튜토리얼 */
  TUTORIAL,
  /** 타임어택 */
  TIME_ATTACK,
  /** 추격전 */
  CHASE,
  /** 니트로 */
  NITRO,
  /** 프롤로그 */
  PROLOGUE,
  BONUS = 8,
  /** 배틀모드 카운트 */
  COUNT = 7,
}
