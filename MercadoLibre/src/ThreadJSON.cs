/*
 * Carries a text snapshot of one worker thread's progress: its name, caption, run count, current
 * address, status and operation. Every value, including the count, is a string that callers set
 * and read directly.
 */
using System.Runtime.CompilerServices;

public class ThreadJSON
{
    public ThreadJSON()
    {

    }
    private string _ThreadName;
    private string _ThreadCaption;
    private string _NumberOfTime;
    private string _CurrentUrl;
    private string _CurrentStatus;
    private string _CurrentThreadOperation;

    public string ThreadName
    {
        set { _ThreadName = value; }
        get { return _ThreadName; }
    }
    public string ThreadCaption
    {
        set { _ThreadCaption = value; }
        get { return _ThreadCaption; }
    }
    /// <summary>
    /// Held as text, so any numeric use needs parsing by the caller.
    /// </summary>
    public string NumberOfTime
    {
        set { _NumberOfTime = value; }
        get { return _NumberOfTime; }
    }
    public string CurrentUrl
    {
        set { _CurrentUrl = value; }
        get { return _CurrentUrl; }
    }
    public string CurrentStatus
    {
        set { _CurrentStatus = value; }
        get { return _CurrentStatus; }
    }
    public string CurrentThreadOperation
    {
        set { _CurrentThreadOperation = value; }
        get { return _CurrentThreadOperation; }
    }
}
