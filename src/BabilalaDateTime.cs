using System;

/// <summary>
/// Times of the session: when the step being played started, from which the time spent on it is
/// measured.
/// </summary>
[Serializable]
public class BabilalaDateTime
{
    public DateTime timeStartStep = DateTime.Now;
}
