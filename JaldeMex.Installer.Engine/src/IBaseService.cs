using System;

namespace JaldeMex.Installer.Engine
{
    /// <summary>
    /// Marks the engine's services, so that the program's container can hand out every one of them together.
    /// </summary>
    public interface IBaseService : IDisposable
    {
    }
}
