// Joue le rôle de l'hôte : chaque ligne lue est « <adresse-de-la-page> <json> ».
using BrivoFen.Core;

var policy = new NavigationPolicy(args.Length > 0 ? args[0] : NavigationPolicy.ProductionUrl, allowLocal: true);
Console.WriteLine($"Webmail : {policy.StartUrl}");

while (Console.ReadLine() is { } line)
{
    var space = line.IndexOf(' ');
    var url = space < 0 ? line : line[..space];
    var json = space < 0 ? "" : line[(space + 1)..];
    if (!policy.IsTrustedSource(url))
    {
        Console.WriteLine($"Source refusée : {url}");
        continue;
    }
    var message = HostMessageParser.Parse(json);
    if (message is null)
    {
        Console.WriteLine("Message rejeté.");
        continue;
    }
    if (!HostMessagePolicy.Accepts(message, policy.IsSignupPage(url)))
    {
        Console.WriteLine($"Message non admis sur cette page : {message}");
        continue;
    }
    switch (message)
    {
        case UnreadMessage unread:
            ShowBadge(unread.Count);
            break;
        case NewMailMessage mail:
            var toast = NotificationPlanner.Plan(mail);
            if (toast is not null)
                Console.WriteLine($"Notification « {toast.Title} » : {toast.Body.Replace("\n", " / ")}{(toast.OpenMessageId is { } id ? $" (ouvre le message {id})" : "")}");
            ShowBadge(mail.Count);
            break;
        default:
            Console.WriteLine(message);
            break;
    }
}

static void ShowBadge(int count)
    => Console.WriteLine($"Badge « {Badge.Text(count)} », info-bulle « {Badge.Tooltip(count)} »");
