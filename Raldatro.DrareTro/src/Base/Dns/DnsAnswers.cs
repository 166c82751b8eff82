/*
 * ArrayList meant to hold only IDnsAnswer items. The overridden range methods AddRange,
 * InsertRange and SetRange check every element first, while the single-item members are typed
 * overloads or hidden members that forward to ArrayList, so calls made through an ArrayList
 * reference or with an object argument reach the untyped base versions.
 */
using System;
using System.Collections;

namespace Raldatro.DrareTro.Base.Dns
{
    public class DnsAnswers : ArrayList
    {
        public int Add(IDnsAnswer value)
        {
            return base.Add(value);
        }

        /// <summary>
        /// All elements are checked before any is added, so a collection with one foreign item adds
        /// nothing and throws NotSupportedException naming that item's type; a null element throws
        /// NullReferenceException from GetType instead.
        /// </summary>
        public override void AddRange(ICollection c)
        {
            foreach(object o in c) {
                if(!(o is IDnsAnswer)) {
                    throw new NotSupportedException(String.Format("The type {0} is not supported by this ArrayList.  Only IDnsAnswers may be added.", o.GetType().Name));
                }
            }

            base.AddRange(c);
        }

        /// <summary>
        /// As with ArrayList, the list must already be sorted by the comparer in use, and a missing
        /// value gives the bitwise complement of its insertion index.
        /// </summary>
        public int BinarySearch(IDnsAnswer value)
        {
            return base.BinarySearch(value);
        }

        public int BinarySearch(IDnsAnswer value, IComparer comparer)
        {
            return base.BinarySearch(value, comparer);
        }

        public int BinarySearch(int index, int count, IDnsAnswer value, IComparer comparer)
        {
            return base.BinarySearch(index, count, value, comparer);
        }

        /// <summary>
        /// The copy is built through AddRange, so its items are checked again; the answers
        /// themselves are shared between both lists, not copied.
        /// </summary>
        public new DnsAnswers Clone()
        {
            ArrayList innerList = (ArrayList)base.Clone();
            DnsAnswers returnList = new DnsAnswers();
            returnList.AddRange(innerList);
            return returnList;
        }

        public bool Contains(IDnsAnswer item)
        {
            return base.Contains(item);
        }

        /// <summary>
        /// ArrayList.GetRange returns a view onto this list; copying it into a new DnsAnswers makes
        /// the result independent of later changes here.
        /// </summary>
        public new DnsAnswers GetRange(int index, int count)
        {
            ArrayList innerList = base.GetRange(index, count);
            DnsAnswers returnList = new DnsAnswers();
            returnList.AddRange(innerList);
            return returnList;
        }

        public int IndexOf(IDnsAnswer value)
        {
            return base.IndexOf(value);
        }

        public int IndexOf(IDnsAnswer value, int startIndex)
        {
            return base.IndexOf(value, startIndex);
        }

        public int IndexOf(IDnsAnswer value, int startIndex, int count)
        {
            return base.IndexOf(value, startIndex, count);
        }

        public void Insert(int index, IDnsAnswer value)
        {
            base.Insert(index, value);
        }

        public override void InsertRange(int index, ICollection c)
        {
            foreach (object o in c)
            {
                if (!(o is IDnsAnswer))
                {
                    throw new NotSupportedException(String.Format("The type {0} is not supported by this ArrayList.  Only IDnsAnswers may be added.", o.GetType().Name));
                }
            }
            base.InsertRange(index, c);
        }

        public int LastIndexOf(IDnsAnswer value)
        {
            return base.LastIndexOf(value);
        }

        public int LastIndexOf(IDnsAnswer value, int startIndex)
        {
            return base.LastIndexOf(value, startIndex);
        }

        public int LastIndexOf(IDnsAnswer value, int startIndex, int count)
        {
            return base.LastIndexOf(value, startIndex, count);
        }

        public void Remove(IDnsAnswer obj)
        {
            base.Remove(obj);
        }

        public override void SetRange(int index, ICollection c)
        {
            foreach (object o in c)
            {
                if (!(o is IDnsAnswer))
                {
                    throw new NotSupportedException(String.Format("The type {0} is not supported by this ArrayList.  Only IDnsAnswers may be added.", o.GetType().Name));
                }
            }
            base.SetRange(index, c);
        }

        public new IDnsAnswer[] ToArray()
        {
            return (IDnsAnswer[])base.ToArray(typeof(IDnsAnswer));
        }

        /// <summary>
        /// The type argument is ignored; the result is always an IDnsAnswer array.
        /// </summary>
        public new Array ToArray(Type type)
        {
            return ToArray();
        }

        public new IDnsAnswer this[int index]
        {
            get 
            {
                return (IDnsAnswer)base[index];
            }
            set
            {
                base[index] = value;
            }
        }
    }
}
