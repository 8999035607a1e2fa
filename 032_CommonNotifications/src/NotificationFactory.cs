/*
 * Builds toast payloads whose visible text passes through the translator. Each payload is a launch
 * argument plus two text lines, and the export payload also gets a launch button and a dismiss
 * button. The fixed launch arguments are Welcome and Export.
 */
using Common.Localizer.Helpers;
using Microsoft.Toolkit.Uwp.Notifications;
using static Common.Localizer.Helpers.TranslatorExtension;

namespace Common.Notifications;

public class NotificationFactory : INotificationFactory
{
    public ToastContent GetWelcomeNotificationContent()
    {
        string text = Common.Localizer.Helpers.TranslatorExtension.Translate("Edit, create, enjoy — Sydalin Neo is always at your service.");

        // Only two arguments are passed, so the translated sentence becomes the heading and the
        // second line falls back to the empty default.
        return CreateNotification("Welcome", text);
    }

    public ToastContent GetExportNotificationContent()
    {
        string exportNotificationHeadAndText = Common.Localizer.Helpers.TranslatorExtension.Translate("Your photos are waiting for you!");
        string exportNotificationText = Common.Localizer.Helpers.TranslatorExtension.Translate("Launch Sydalin Neo and easily create your best photos.");
        ToastContent result = CreateNotification("Export", exportNotificationHeadAndText, exportNotificationText);
        // Replaces the actions set by CreateNotification, which sets none. The Launch button
        // activates the app in the foreground with argument Launch, and Later only closes the
        // toast.
        result.Actions = new ToastActionsCustom
        {
            Buttons =
            {
                new ToastButton(Common.Localizer.Helpers.TranslatorExtension.Translate("Launch"), "Launch")
                {
                    ActivationType = ToastActivationType.Foreground
                },
                new ToastButtonDismiss(Common.Localizer.Helpers.TranslatorExtension.Translate("Later"))
            }
        };
        return result;
    }

    /// <summary>
    /// The empty default applies only to direct calls on this class, because callers going through
    /// the interface must pass all three values.
    /// </summary>
    public ToastContent CreateNotification(string startupArgs, string head, string text = "")
    {
        return new ToastContent
        {
            Launch = startupArgs,
            Visual = new ToastVisual
            {
                BindingGeneric = new ToastBindingGeneric
                {
                    Children =
                    {
                        new AdaptiveText
                        {
                            Text = head
                        },

                        new AdaptiveText
                        {
                            Text = text
                        }
                    }
                }
            }
        };
    }
}
