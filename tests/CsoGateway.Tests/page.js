// Runs scripts as a browser page does, in a node vm given window, document and navigator objects,
// then prints the JSON of an expression evaluated in that page.
// Input on stdin: the scripts, then the expression, separated by NUL characters.
const vm = require('vm');
const fs = require('fs');

const scripts = fs.readFileSync(0, 'utf8').split('\0');
const expression = scripts.pop();
const page = { navigator: { userAgent: 'node' }, document: {} };
page.window = page;
vm.createContext(page);
for (const script of scripts) {
  vm.runInContext(script, page);
}
process.stdout.write(JSON.stringify(vm.runInContext(expression, page)));
