/*
 * Runs the cache end to end for the client "exemplo": it adds, reads and deletes items and prints
 * each result. The loader prints a line whenever it runs, so the output shows whether the second
 * GetPackage call reused the stored list.
 */
using Fluent.CacheControl;
using System;
using System.Threading;

// Exemplo de um executável que usa o cache.
var cache = new CacheOperations("exemplo");
cache.Init();

Console.WriteLine($"Add nome: {cache.Add("nome", "Maria", TimeSpan.FromMinutes(5)).Result}");
Console.WriteLine($"Add idade: {cache.Add("idade", 42, TimeSpan.FromMinutes(5)).Result}");
Console.WriteLine($"Get nome: {cache.Get<string>("nome")}");
Console.WriteLine($"Get idade: {cache.Get<int>("idade")}");

Func<string[]> carregar = () =>
{
    Console.WriteLine("  (função do pacote executada)");
    return new[] { "a", "b", "c" };
};
Console.WriteLine($"GetPackage: {string.Join(",", cache.GetPackage("lista", TimeSpan.FromMinutes(1), carregar))}");
Thread.Sleep(500); // o pacote é gravado em segundo plano (AddAsync)
Console.WriteLine($"GetPackage: {string.Join(",", cache.GetPackage("lista", TimeSpan.FromMinutes(1), carregar))}");

Console.WriteLine($"Delete nome: {cache.Delete("nome").Result}");
// Get on a deleted key gives null here, so the ?? operator prints the word "null" instead of a
// blank.
Console.WriteLine($"Get nome: {cache.Get<string>("nome") ?? "null"}");
