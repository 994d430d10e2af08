/*
 * Event arguments carrying one external message type and its float value.
 */
using System;

public class ExternalMsgArgs : EventArgs
{
    public float value;
    public ExternalMsgType msgType;

    public ExternalMsgArgs(ExternalMsgType type, float val)
    {
        value = val;
        msgType = type;
    }
}
