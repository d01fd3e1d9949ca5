/*
 * Internal interface exposing a sequence of ParameterDefinition objects within the assembly.
 */
using System.Collections.Generic;
using System.Runtime;
using System.Collections;
namespace evlaLio.Logic
{
	internal interface IParameterDefinitionCollection
	{
		IEnumerable<ParameterDefinition> InternalParameterDefinitions { get; }
	}
}
