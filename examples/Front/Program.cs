// iikoFront's part, and no more: the stand-in host gets a user, an order, a tip payment type and a donation type taking it;
// then the plug-in starts, its two buttons are pressed, the order's payments are printed and the plug-in is disposed.
using System;
using System.IO;
using Plugin;
using Plugin.App.Services;
using Resto.Front.Api;
using Resto.Front.Api.V7;

var host = new FrontHost(Path.Combine(Path.GetTempPath(), "n-genius-front"));
host.Users.Add(new User { Pin = new GeneralConstantsService().IikoUserPin });
var order = new Order { Number = 1, ResultSum = 25m };
host.Orders.Add(order);
var tip = new PaymentType { Name = GeneralConstantsService.PaymentTipName, SystemKey = GeneralConstantsService.PaymentTipKey };
host.PaymentTypes.Add(tip);
host.DonationTypes.Add(new DonationType { Name = "Tips", PaymentTypes = new[] { tip } });
PluginContext.Initialize(host, host, host, host);

EntryPoint? plugin = null;
try
{
    plugin = new EntryPoint();
}
catch (Exception e)
{
    host.Error($"The plug-in did not start: {e.Message}");
}

host.Press("N-Genius: settings");
host.Press("N-Genius: tips", order);
Console.WriteLine($"Order {order.Number} ({order.ResultSum}) has {order.Payments.Count} payment(s)");
foreach (var payment in order.Payments)
{
    Console.WriteLine($"  {payment.Type.Name}: {payment.Sum}");
}

plugin?.Dispose();
