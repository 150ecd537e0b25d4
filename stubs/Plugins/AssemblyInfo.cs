// Lets the tests, and only them, make the billing stand-in answer paid.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
