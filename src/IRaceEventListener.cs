/*& 차고에서 데모 레이싱 종료 알림을 받는 인터페이스*/
public interface IRaceEventListener {
    void OnCorner(bool isCorner, int dir, double raceTime, double realSpeed);
    void ActionStep(double raceTime, double accumDistance);
    void OnFinish(double raceTime, double realSpeed);
    void Record(bool isCorner, double realSpeed);
    /// <summary>
    /// Reports a phase change in region nRegion from oldPhase to newPhase, along with the distance
    /// covered so far.
    /// </summary>
    void OnPhase(int nRegion, int oldPhase, int newPhase, double accumDistance);
}
