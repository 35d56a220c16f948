/*
 * Channel id strings for news, alarm and user-report notifications; creating and posting must use
 * the same id.
 */
namespace Torrito.Mobile.Afvalapp
{
  public class FcmKeys
  {
    public const string NewsNotificationChannelId = "nl.torrito.afvalapp.news";
    public const string AlarmNotificationChannelId = "nl.torrito.afvalapp.alarm";
    public const string UserReportNotificationChannelId = "nl.torrito.afvalapp.reports";
  }
}
