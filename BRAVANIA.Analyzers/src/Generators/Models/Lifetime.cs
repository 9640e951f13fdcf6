/*
 * Defines an internal enum with two values, Singleton and Transient.
 */
namespace BRAVANIA.Analyzers.Generators.Models;

internal enum Lifetime { Singleton, Transient }
