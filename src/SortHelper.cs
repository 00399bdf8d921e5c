using System;
using System.Collections;

namespace Calbelia.Pen.DocumentRenderer
{
	/// <summary>
	/// Class implementing the List option used to view the page order in a PEN multipage document
	/// </summary>
	public class SortHelper
	{
		/// <summary>
		/// Method SortByPageNumber
		/// </summary>
		/// <param name="ParentDocRend">
		/// ParentDocRend holds the root LDocumentRender class instance for this multipage document
		/// </param>
		/// <returns>
		/// a list of all of the individual document render classes, sorted by page number
		/// </returns>
		public static SortedList SortByPageNumber(LDocumentRenderer ParentDocRend)
		{

			// Counting starts at 1 because slot 0 already holds the parent; after the loop i is
			// the number of filled slots.
			int i = 1;
			int j, k;
			LDocumentRenderer docTemp;
			SortedList listPageSort;
			listPageSort = new SortedList();

			try
			{
				//Init list of document indexes 
				LDocumentRenderer [] AttachedDocRend = new LDocumentRenderer [ParentDocRend.Document.AttachedFileList.Length + 1];

				//The parent document will be the first one in the list
				AttachedDocRend [0] = ParentDocRend;

				//Create an LDocumentRender class instance for each attached pen document
				foreach (string szFile in ParentDocRend.Document.AttachedFileList)
				{
					// Only files ending in .pen, in any letter case, get a renderer. Other
					// attachments leave their slots empty, which the resize below cuts off.
					if (szFile.ToLower().EndsWith(".pen"))
					{
						LDocumentRenderer docTemp1;
						docTemp1 = new LDocumentRenderer();
						docTemp1.BuildImage(new Calbelia.Pen.Document.LDocument(szFile));
						AttachedDocRend [i++] = docTemp1;
					}
				}

				//Only keep the slots that were filled
				Array.Resize(ref AttachedDocRend, i);

				//Now sort by page number
				for (j = 0; j < AttachedDocRend.Length; j++)
				{
					// Starting k at j compares each slot with itself and the slots after it. A
					// swap happens only on a strictly larger page number, so pages come out in
					// ascending order.
					for (k = j; k < AttachedDocRend.Length; k++)
					{
						if (AttachedDocRend [j].Document.Paper.Page > AttachedDocRend [k].Document.Paper.Page)
						{
							docTemp = AttachedDocRend [j];
							AttachedDocRend [j] = AttachedDocRend [k];
							AttachedDocRend [k] = docTemp;
						}
					}
				}

				//Create a list of these
				for (j = 0; j < AttachedDocRend.Length; j++)
				{
					// Keys are the positions 0 to n-1, so the SortedList's key order matches the
					// sorted page order.
					listPageSort.Add(j, AttachedDocRend [j]);
				}

			}


			catch (Exception)
			{
				// A page that can't be loaded or sorted is the caller's to report
				throw;
			}

			return listPageSort;
		}
	}
}
