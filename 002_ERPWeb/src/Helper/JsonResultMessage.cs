using System;

namespace ERPWeb.Helper
{
    /// <summary>A screen's JSON answer: the status (Item1) and its message (Item2).</summary>
    public class JsonResultMessage<TStatus, TMessage> : Tuple<TStatus, TMessage>
    {
        public JsonResultMessage(TStatus status, TMessage message) : base(status, message)
        {
        }
    }
}
