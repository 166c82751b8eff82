/*
 * Parameterless callback types, one returning nothing and one returning a T.
 */
namespace Raldatro.DrareTro.Administration.Client
{
  public delegate void EmptyDelegate();
  public delegate T EmptyDelegate<T>();
} //Raldatro.DrareTro.Administration.Client
