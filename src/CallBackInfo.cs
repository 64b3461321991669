using System;

/// <summary>
/// The JSON payload of the Java side's ad callbacks; param holds the slot number as a string.
/// </summary>
[Serializable]
public class CallBackInfo
{
    public string param;
}
