// Stand-in for the automation platform: this assembly is a plug-in of the stand-in platform (see ComponentManager.cs).
using System.Runtime.InteropServices;

[assembly: Guid("6D1B8B57-2C4B-4C55-9E47-4A4C2B0E7F11")]
