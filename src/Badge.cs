/*
 * Turns an unread count into badge text, capped at 99+, and a tooltip capped at the parser's
 * MaxCount.
 */
namespace BrivoFen.Core;

public static class Badge
{
    public static string Text(int count) => count <= 0 ? "" : (count > 99 ? "99+" : count.ToString());
    public static string Tooltip(int count) => count <= 0
        ? "BrivoFen"
        : (count == 1 ? "BrivoFen — 1 message non lu" : $"BrivoFen — {Math.Min(count, HostMessageParser.MaxCount)} messages non lus");
}
