/*
 * Declares an empty class in the ZhongXin namespace with only a parameterless constructor.
 */
namespace SelriTo
{
    namespace ZhongXin
    {
        class data_ctl
        {
            public data_ctl()
            {
            }
        }
    }

    
}
