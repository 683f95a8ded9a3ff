<#
Stand-in for the program that hands PDF addresses to anyPDF over the named pipe "aPDFPipe"
(App.StartNamedPipeClient reads one URL per line and opens the download dialog for each).
It serves the pipe, waits until the running program connects, writes each argument as a line,
then disconnects so the program waits for the next sender.
Run on Windows while anyPDF is open:
    powershell -ExecutionPolicy Bypass -File stubs\PipeSender\send-url.ps1 http://127.0.0.1:8000/a.pdf
The pipe is InOut because the program connects with NamedPipeClientStream's default (InOut),
which an Out-only server refuses.
#>
param(
    [Parameter(Mandatory = $true, ValueFromRemainingArguments = $true)]
    [string[]]$Urls
)

$pipe = New-Object System.IO.Pipes.NamedPipeServerStream("aPDFPipe", [System.IO.Pipes.PipeDirection]::InOut)
try
{
    $pipe.WaitForConnection()
    $writer = New-Object System.IO.StreamWriter($pipe)
    foreach ($url in $Urls)
    {
        $writer.WriteLine($url)
        $writer.Flush()
    }
    # Disconnecting drops what the program has not read yet, so wait until it has read it all.
    $pipe.WaitForPipeDrain()
    $pipe.Disconnect()
}
finally
{
    $pipe.Dispose()
}
