/*
 * The reasons PCList.Init gives when it rejects an imported PC list.
 */
namespace jp.co.belnoria.impl
{
    public enum PCImportError
    {
        None,
        NoHeader,
        DuplicateHeader,
        Count,
        DuplicateKey,
        InvalidFormat,
        Constraint,
        TooMany,
        NotFound
    }
}
