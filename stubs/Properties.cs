// Lets the game's tests set the Xbox Live stand-in's trial flag; nothing else may.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Kollectiv.Tests")]
