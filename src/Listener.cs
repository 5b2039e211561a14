/*
 * Defines a notifier with an enable flag, a queue of int listen types and ListenProc handlers
 * identified by procID.
 */
using System.Collections.Generic;

public interface IListener
{
    bool bEnable { get; set; }
    Queue<int> listenQueue { get; }
    List<ListenProc> listeners { get; }
    void Notify();
    void SelectiveNotify(int listenType);
    void Process(int listenType);
}

public interface ListenProc
{
    int procID { get; }
    void Process();
}
