// The test project (tests/MelmeTro.Tests.csproj) reaches this part's internal classes.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MelmeTro.Tests")]
