// Stand-in for the maker's library: the Fn and Act delegates, which its callers find in namespace System.
namespace System {
  public delegate R Fn<out R>();
  public delegate R Fn<in A, out R>(A a);
  public delegate R Fn<in A, in B, out R>(A a, B b);
  public delegate void Act<in A>(A a);
  public delegate void Act<in A, in B>(A a, B b);
}
