/// <summary>
/// Creates thread object with name, caption and time
/// </summary>
public class ThreadJSON
{
    #region Ctor
    /// <summary>
    /// Sets nothing, so every property stays null until assigned.
    /// </summary>
    public ThreadJSON()
    { }
    #endregion

    #region Property
    /// <summary>
    /// All six properties are plain strings, including NumberOfTime, so any numeric use requires
    /// parsing by the reader.
    /// </summary>
    public string ThreadName
    {
        get;
        set;
    }

    public string ThreadCaption
    {
        get;
        set;
    }

    public string NumberOfTime
    {
        get;
        set;
    }

    public string CurrentUrl
    {
        get;
        set;
    }

    public string CurrentStatus
    {
        get;
        set;
    }

    public string CurrentThreadOperation
    {
        get;
        set;
    }
    #endregion

}
