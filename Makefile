SHELL = /bin/bash
BIN = web/bin
REFS = -r:System.Data.Linq -r:System.Web -r:System.Configuration -r:System.Data -r:System.Core
# Starts the SQL Server stand-in, waits for its port, and stops it by its process id when the command ends.
STAND_IN = mono stubs/SqlServer.exe web/App_Data/NewsInfo.sql & pid=$$!; trap "kill $$pid" EXIT; \
	for i in {1..50}; do (: </dev/tcp/127.0.0.1/1433) 2>/dev/null && break; sleep 0.2; done;

all: $(BIN)/NewsInfo.dll $(BIN)/Example.exe $(BIN)/NewsInfo.Tests.dll stubs/SqlServer.exe

$(BIN)/NewsInfo.dll: src/*.cs
	mkdir -p $(BIN)
	mcs -target:library -out:$@ $(REFS) src/*.cs

$(BIN)/Example.exe: example/Example.cs $(BIN)/NewsInfo.dll
	mcs -out:$@ $(REFS) -r:$(BIN)/NewsInfo.dll example/Example.cs

$(BIN)/NewsInfo.Tests.dll: tests/*.cs $(BIN)/NewsInfo.dll
	mcs -target:library -out:$@ $(REFS) -r:$(BIN)/NewsInfo.dll -pkg:nunit tests/*.cs

stubs/SqlServer.exe: stubs/SqlServer.cs
	mcs -out:$@ -r:System.Data -r:Mono.Data.Sqlite stubs/SqlServer.cs

test: all
	$(STAND_IN) nunit-console -nologo -noshadow $(BIN)/NewsInfo.Tests.dll

example: all
	$(STAND_IN) mono $(BIN)/Example.exe "$(TITLE)" "$(CONTENT)" $(CATEGORY)

clean:
	rm -rf $(BIN) stubs/SqlServer.exe TestResult.xml

.PHONY: all test example clean
