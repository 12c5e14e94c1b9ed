/*
 * Declares class ali_obj, which has no members or behavior.
 */
namespace SelriTo.alipay_20
{
    class ali_obj
    {
    }
}
