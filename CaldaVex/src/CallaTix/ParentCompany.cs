/*
 * Lists the parent companies, with None as the default zero value.
 */
using Newtonsoft.Json;
using CaldaVex.Models;
using System.Net.Http;
using CaldaVex.Base;

namespace CaldaVex.CallaTix
{
    public enum ParentCompany
    {
        None,
        TelviBex,
        BelriTor
    }
}
