/*
 * Contract for recording book openings and closings, resource openings and uploads, each keyed by
 * string id.
 */
using System;

namespace lanvoto.utility.Interfaces;

public interface IDataStatistic
{
	DateTime? OpenBooktime { get; set; }

	void OpenBook(string bookid);

	void CloseBook(string bookid);

	void OpenAnnotRes(string resId, string resType);

	void UploadCreateResData(string resId, string zynrlx);
}
