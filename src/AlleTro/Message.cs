/*
 * Shows a native message box with a single "Ok" button and raises the returned object's OnComplete
 * when the box reports completion.
 */
using System;

namespace AlleTro
{
    public class Message
    {
        public Action OnComplete = delegate {};

        public static Message Create (string title, string content)
        {
            Message message = new Message();
            AndroidMessage androidMessage = AndroidMessage.Create(title, content, "Ok");
            androidMessage.OnComplete += message.OnMessageComplete;
            return message;
        }

        public void OnMessageComplete ()
        {
            OnComplete();
        }
    }
}
