using CommunityToolkit.Mvvm.Messaging.Messages;

namespace WeldaRo.Base.Helpers
{
    /// <summary>
    /// Represents a UI message class for sending unstructured messages within the application.
    /// </summary>
    public class UIMessage : ValueChangedMessage<string>
    {
        public UIMessage(string messageType, string value) : base(value)
        {
            MessageType = messageType;
        }

        public string MessageType { get; set; }
    }

    /// <summary>
    /// Represents a UI message class for sending unstructured messages within the application.
    /// </summary>
    public class ActMessage : ValueChangedMessage<string>
    {
        public ActMessage(string messageType, string value) : base(value)
        {
            MessageType = messageType;
        }

        public string MessageType { get; set; }
    }
}
