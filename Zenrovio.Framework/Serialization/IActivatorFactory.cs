/*
 * Creates objects of its reported TargetType from a variable list of arguments.
 */
using System;

namespace Zenrovio.Framework.Serialization
{
    public interface IActivatorFactory
    {
        Type TargetType { get; }
        object CreateInstance(params object[] args);
    }
}
