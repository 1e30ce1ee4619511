using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Deployment.Tests")]
