// Stands in for a real mail service: a parse-server mail adapter that writes
// each mail to a file in MAIL_DIR (default server/mail) and prints one line.
const fs = require('fs');
const path = require('path');

const dir = process.env.MAIL_DIR || path.join(__dirname, '../../server/mail');
let count = 0;

module.exports = {
  sendMail({ to, subject, text }) {
    fs.mkdirSync(dir, { recursive: true });
    const name = `${Date.now()}-${++count}.txt`;
    fs.writeFileSync(path.join(dir, name), `To: ${to}\nSubject: ${subject}\n\n${text}\n`);
    console.log(`mail: to ${to}: ${subject}`);
    return Promise.resolve();
  },
};
