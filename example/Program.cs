using System;
using UnityEngine;
using ZENTETRA.Example;

// Builds the menu, then reads one command a line until the input ends or the game quits.
Host.Start();
string line;
while (!Engine.Quitting && (line = Console.ReadLine()) != null)
{
    Host.Command(line, Console.Out);
}
