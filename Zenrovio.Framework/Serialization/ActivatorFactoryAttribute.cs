using System;

namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// Marks a nested IActivatorFactory that creates empty instances of its TargetType for the
    /// serializer. The flag says whether the factory is in use.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ActivatorFactoryAttribute : Attribute
    {
        public ActivatorFactoryAttribute(bool enabled)
        {
            Enabled = enabled;
        }

        public bool Enabled { get; private set; }
    }
}
