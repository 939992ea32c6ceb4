/*
 * Builds a string from data of type T; because T is contravariant, a generator for a base type
 * also serves derived types.
 */
namespace DORBENO.Importer.Abstractions.FileSystem;

public interface IPdfPageGenerator<in T>
{
    string Generate(T data);
}
