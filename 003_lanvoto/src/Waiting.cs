// TEMPORARY: namespaces of 009/014/013 until their issues land (remove then).
namespace lanvoto.utility { }
namespace lanvoto.reader.Common { }
namespace lanvoto.models { }
namespace SELMELIO.SelvaRa.Model { }
