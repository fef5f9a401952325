/*
 * Shows a toast built from the ToastText01 template, which has a single text line, filling its
 * text elements with the given strings in order.
 */
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace ZalteTec.Common
{
    public class ToastHelper
    {
        public static void DisplayToast(params string[] contents)
        {
            var toastXmlContent = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastText01);
            var toastTextElements = toastXmlContent.GetElementsByTagName("text");
            // The loop runs over the template's text elements, so contents needs at least that
            // many entries: fewer throws, and any extra are ignored.
            for (uint i = 0; i < toastTextElements.Length; i++)
            {
                toastTextElements.Item(i).AppendChild(toastXmlContent.CreateTextNode(contents[i]));
            }
            ToastNotification toast = new ToastNotification(toastXmlContent);
            ToastNotificationManager.CreateToastNotifier().Show(toast);
        }
    }
}
