process.chdir(__dirname); // fs-files-adapter keeps files in ./files, parse-server its logs in ./logs
const { ParseServer } = require('parse-server');
const FSFilesAdapter = require('@parse/fs-files-adapter');

const port = Number(process.env.PARSE_PORT || 1337);
const url = `http://127.0.0.1:${port}/parse`;

ParseServer.startApp({
  appId: 'YOUR_PARSE_APPLICATION_ID',
  masterKey: process.env.PARSE_MASTER_KEY || 'bodyweight-master-key',
  databaseURI: process.env.DATABASE_URI || 'postgres://postgres@127.0.0.1:5433/bodyweight',
  filesAdapter: new FSFilesAdapter(),
  emailAdapter: require('../stubs/mail'),
  allowClientClassCreation: true,
  appName: 'Bodyweight',
  verifyUserEmails: false,
  serverURL: url,
  publicServerURL: url,
  mountPath: '/parse',
  host: '127.0.0.1',
  port,
  logsFolder: null,
});
