// Stand-in for the company's API server: not written yet (issue 11).
System.Console.Error.WriteLine("The API stand-in is not written yet (issue 11).");
