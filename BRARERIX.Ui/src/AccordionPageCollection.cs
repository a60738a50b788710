/*
 * Holds an accordion's pages in an untyped CollectionBase list. Add and Insert give each page the
 * owning control as its Owner and raise ItemAdded so the owner can attach it; Remove and Clear
 * raise ItemRemoved so the owner can detach it. Every list change also passes through the
 * CollectionBase completion hooks, which invalidate the owner so it repaints. The owner may be
 * null, in which case nothing is invalidated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using BRARERIX.Ui.Controls;

namespace BRARERIX.Ui
{
    public class AccordionPageCollectionEventArgs : EventArgs
    {
        /// <summary>
        /// The page that was added or removed.
        /// </summary>
        public IAccordionPage Item { get; internal set; }
    }

    public class AccordionPageCollection: CollectionBase
    {
        public event EventHandler<AccordionPageCollectionEventArgs> ItemAdded;
        public event EventHandler<AccordionPageCollectionEventArgs> ItemRemoved;
        private IAccordionControl _owner;
        private bool _test;
        
        public AccordionPageCollection(IAccordionControl owner)
        {
            _owner = owner;
            _test = _owner == null;

        }
        private void FireItemAddedEvent(IAccordionPage item)
        {
            if (ItemAdded != null)
            {
                ItemAdded(this, new AccordionPageCollectionEventArgs()
                {
                    Item = item,
                });
            }
        }

        private void FireItemRomevedEvent(IAccordionPage item)
        {
            if (ItemRemoved != null)
            {
                ItemRemoved(this, new AccordionPageCollectionEventArgs()
                {
                    Item = item,
                });
            }
        }

        /// <summary>
        /// The getter returns null on an empty list; otherwise an out-of-range index throws. The
        /// setter replaces the entry without setting Owner or raising ItemAdded.
        /// </summary>
        public IAccordionPage this[int index]
        {
            get
            {
                if (this.List.Count > 0)
                {
                    return (this.List[index] as IAccordionPage);
                }
                return null;
            }
            set
            {
                if (this.List[index] != value)
                {
                    this.List[index] = value;
                    AlertChanged();
                }
            }
        }
        /// <summary>
        /// Removal events fire for every page before the list empties; ToList takes a snapshot, so
        /// handlers cannot disturb the enumeration.
        /// </summary>
        protected override void OnClear()
        {
            base.List.OfType<IAccordionPage>().ToList()
               .ForEach(i =>
               {
                   FireItemRomevedEvent(i);;
               }); 
            base.OnClear();
        }

        /// <summary>
        /// Null throws. Owner is set before the add, so ItemAdded handlers can already lay out the
        /// page; the return value is the new last index, count minus 1.
        /// </summary>
        public int Add(IAccordionPage item)
        {

            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            item.Owner = _owner;
            this.List.Add(item);
            FireItemAddedEvent(item);
            return this.List.Count - 1;
        }

        /// <summary>
        /// Writes the list directly, so Owner is not set and ItemAdded is not raised for the new
        /// items, while List.Clear still goes through OnClear and raises ItemRemoved for the old
        /// ones.
        /// </summary>
        public void OverideItems(List<AccordionPage> items)
        {
            this.List.Clear();
            foreach(AccordionPage i in items)
            {
                this.List.Add(i);
            }
        }

        public bool Contains(AccordionPage value)
        {
            return this.List.Contains(value);
        }

        public void CopyTo(AccordionPage[] array, int arrayIndex)
        {
            this.List.CopyTo(array, arrayIndex);
        }

        public int IndexOf(AccordionPage value)
        {
            return this.List.IndexOf(value);
        }

        /// <summary>
        /// ItemAdded fires after the insert, and the owner restacks pages in list order, so the
        /// page appears at the given index.
        /// </summary>
        public void Insert(int index, IAccordionPage item)
        {
            this.List.Insert(index, item);
            item.Owner = _owner;
            FireItemAddedEvent(item);
        }

        /// <summary>
        /// Does nothing for pages that are not in the list; the event fires only after the page is
        /// actually removed.
        /// </summary>
        public void Remove(IAccordionPage value)
        {
            if (this.List.Contains(value))
            {
                this.List.Remove(value);
                FireItemRomevedEvent(value);
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            AlertChanged();
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            base.OnRemoveComplete(index, value);
            AlertChanged();
        }
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            AlertChanged();
        }
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            AlertChanged();
        }
        /// <summary>
        /// Shared by all the completion hooks, so each kind of list change repaints the owner.
        /// </summary>
        private void AlertChanged()
        {
            if (_owner != null)
                _owner.Invalidate();
        }
    }
}
