// Runs scripts as a browser page does, in a node vm given window, document and navigator objects,
// then prints the JSON of an expression evaluated in that page.
// Input on stdin: { "scripts": [ "...", ... ], "expression": "..." }
const vm = require('vm');
const fs = require('fs');

const input = JSON.parse(fs.readFileSync(0, 'utf8'));
const page = { navigator: { userAgent: 'node' }, document: {} };
page.window = page;
vm.createContext(page);
for (const script of input.scripts) {
  vm.runInContext(script, page);
}
process.stdout.write(JSON.stringify(vm.runInContext(input.expression, page)));
