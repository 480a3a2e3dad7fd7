using System.Drawing.Design;

namespace Vectrix3D.VxLib
{
    #region Delegates
    public delegate void EditProperty(PropertyEventArgs e);
    #endregion

    #region Cloner

    public interface ITypedCloneable<T>
    {
        T clone();
    }
    #endregion
}
