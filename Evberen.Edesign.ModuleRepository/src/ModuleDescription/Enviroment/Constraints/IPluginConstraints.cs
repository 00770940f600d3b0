/*
 * Holds only lower version bounds: a minimal Edesign version and a minimal code generator version.
 */
using System;

namespace Evberen.Edesign.ModuleRepository.ModuleDescription.Enviroment.Constraints
{
    public interface IPluginConstraints
    {
        Version EdesignMinimalVersion { get; }

        Version CodeGeneratorMinimalVersion { get; }
    }
}
