using System;
using System.Collections;


using k_Iterator = System.util.collections.Iterator;

namespace System.util.collections
{
	/// <summary>Summary description for IContainer.</summary>
	
	/**
	* Base class definition for all containers.
	**/ 
	
	
	internal interface IContainer : ICollection, ICloneable
	{
		/**
		* Gets an Iterator positioned at the first element of the collection. 
		**/
		k_Iterator Begin {get;}
		
		/**
		* Gets an Iterator pointing after the last element of the collection. 
		**/
		k_Iterator End {get;}
		
		/**
		* Gets true if the collection contains no elements, otherwise false.  
		**/
		bool IsEmpty {get;}
		
		/**
		* Searches a certain element (or a part of that element) and 
		* returns the iterator containing this element. If no match could be found
		* the iterator equals iterator.end()
		* 
		* For ordered associative containers (map, hash, string) you should have a
		* mapping element <-> key to find the slot the element is stored in. A typical mapping
		* could be the calculation of the hash: slot of the hashtable = (int) tHashfnc (element->hashkey);
		* 
		* @return iterator pointing to the searched element 
		**/
		k_Iterator Find (Object ak_Value);
		
		/**
		* Removes one element out of the collection. After removing the element, the iterator ak_Where
		* points to the element after the removed one. If the given iterator equals end() 
		* the method does nothing. 
		* 
		* @param ak_Where Iterator containing the element to remove.
		* @return Iterator pointing to the element after the removed one.
		**/
		k_Iterator Erase (k_Iterator ak_Where);
		
		
		/**
		* Removes a range of elements out of a container. After removing the element, the iterator ak_Where
		* points to the element after the removed one. 
		* 
		* @param ak_First Iterator containing the first element to remove.
		* @param ak_Last Iterator containing the element after the last one to remove. 
		* @return Iterator pointing to the element after the removed range.
		**/		
		k_Iterator Erase (k_Iterator ak_First, k_Iterator ak_Last);		
	}
}
