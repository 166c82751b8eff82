/*
 * Flags enum of product editions; Trial, Express and Enterprise each use a separate bit, so
 * editions can be combined with bitwise OR.
 */
using System;
using System.Security.Cryptography;
using Raldatro.DrareTro.Base;

namespace Raldatro.DrareTro.Base.Licensing
{
    [Flags]
    public enum ProductEdition { Trial = 1, Express = 0x10, Enterprise = 0x20};
}
