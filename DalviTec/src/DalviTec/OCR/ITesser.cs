/*
 * Declares a hook for post-processing recognized text and an enum of three-letter ISO 639-2
 * language codes.
 */
namespace DalviTec.OCR
{
    public interface IPostProcessor
    {
        string PostProcess(string text);
    }

    /// <summary>
    /// Member names are the codes, for example eng. Values are positional, so inserting a member
    /// shifts later integers.
    /// </summary>
    public enum ISO639
    {
        ben,
        bul,
        cat,
        ces,
        cop,
        dan,
        deu,
        ell,
        eng,
        eus,
        fin,
        fra,
        hun,
        ind,
        ita,
        kan,
        khm,
        lav,
        lit,
        mal,
        nld,
        nor,
        pol,
        por,
        ron,
        rus,
        slk,
        slv,
        spa,
        srp,
        swe,
        tam,
        tel,
        tgl,
        tur,
        ukr,
        vie,
    }
}
