// Пример хоста: касса в памяти загружает плагин зон выдачи так, как это делает iikoFront, с проверкой лицензии.
using System;
using System.IO;
using Plugin.App;
using Resto.Front.Api.InMemory;

var front = new InMemoryFront(Path.Combine(Path.GetTempPath(), "issue-area-configs"));
try
{
    using var plugin = front.LoadPlugin(typeof(IssueAreaPlugin));
    Console.WriteLine("Плагин зон выдачи запущен");
    return 0;
}
catch (UnauthorizedAccessException ex)
{
    Console.WriteLine(ex.Message);
    return 1;
}
