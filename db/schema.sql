-- Esquema do banco do LORVARA (MariaDB/MySQL): cada tabela e coluna que o SQL de src/ lê ou grava,
-- escritas como o SQL as escreve (no Linux os nomes de tabela diferenciam maiúsculas). Sem dados.

CREATE TABLE Usuario (
    usuario_id INT AUTO_INCREMENT PRIMARY KEY,
    nome VARCHAR(100) NOT NULL,
    sobrenome VARCHAR(100) NOT NULL,
    telefone VARCHAR(20) NOT NULL,
    email VARCHAR(255) NOT NULL UNIQUE,
    senha VARCHAR(255) NOT NULL,
    data_cadastro DATE NOT NULL,
    data_final_cadastro DATE NOT NULL,
    usuario_ativo TINYINT NOT NULL DEFAULT 1,
    sessao_ativa_id INT NOT NULL DEFAULT 0,
    mensagem_usuario VARCHAR(255),
    nivel_acesso_id INT NOT NULL DEFAULT 1,
    estado VARCHAR(10)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Objetivo (
    objetivo_id INT AUTO_INCREMENT PRIMARY KEY,
    objetivo VARCHAR(100) NOT NULL,
    objetivo_ativo TINYINT NOT NULL DEFAULT 1
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Job (
    Job_id INT AUTO_INCREMENT PRIMARY KEY,
    estado VARCHAR(10),
    carga_incendio_calculada DOUBLE,
    objetivo_id INT,
    usuario_id INT NOT NULL,
    nome_job VARCHAR(255),
    data_inicio DATE,
    data_conclusao DATE,
    data_edificacao DATE,
    comprimento_m DOUBLE,
    altura_m DOUBLE,
    area_m2 DOUBLE,
    volume_m3 DOUBLE,
    volume_kg DOUBLE,
    ocupacao TEXT,
    tempoJob DOUBLE NOT NULL DEFAULT 0
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE GrupoOcupacao (
    grupo_ocupacao_id INT AUTO_INCREMENT PRIMARY KEY,
    nome_grupo VARCHAR(20) NOT NULL,
    Descricao_grupo VARCHAR(255),
    estado VARCHAR(10) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE DivisaoOcupacao (
    divisao_ocupacao_id INT AUTO_INCREMENT PRIMARY KEY,
    grupo_ocupacao_id INT NOT NULL,
    nome_divisao VARCHAR(20) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE CargaIncendio (
    carga_incendio_id INT AUTO_INCREMENT PRIMARY KEY,
    divisao_ocupacao_id INT NOT NULL,
    descricao_exemplo VARCHAR(500) NOT NULL,
    valor_carga_incendio DOUBLE NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Altura (
    id INT AUTO_INCREMENT PRIMARY KEY,
    Tipo VARCHAR(50) NOT NULL,
    Denominacao VARCHAR(100) NOT NULL,
    Minimo DOUBLE NOT NULL,
    Maximo DOUBLE NOT NULL,
    estado VARCHAR(10) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Risco (
    id INT AUTO_INCREMENT PRIMARY KEY,
    potencial VARCHAR(50) NOT NULL,
    minimo DOUBLE NOT NULL,
    maximo DOUBLE NOT NULL,
    estado VARCHAR(10) NOT NULL
) DEFAULT CHARSET = utf8mb4;

-- Fórmulas das regras: formula e medidas_grupo são lidas como texto e pareadas por posição
-- (medidas_grupo separadas por ":", medidas_resultado por ",").
CREATE TABLE regras_grupo (
    id INT AUTO_INCREMENT PRIMARY KEY,
    estado VARCHAR(10) NOT NULL,
    nome_grupo VARCHAR(255) NOT NULL,
    formula TEXT NOT NULL,
    medidas_grupo TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE regras_grupo_item (
    id INT AUTO_INCREMENT PRIMARY KEY,
    id_grupo INT NOT NULL,
    formula TEXT NOT NULL,
    medidas_resultado TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE medidas (
    id INT AUTO_INCREMENT PRIMARY KEY,
    descricao TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE notas_especificas (
    id INT AUTO_INCREMENT PRIMARY KEY,
    id_grupo INT NOT NULL,
    numero VARCHAR(10) NOT NULL,
    descricao TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE notas_gerais (
    id INT AUTO_INCREMENT PRIMARY KEY,
    id_grupo INT NOT NULL,
    numero VARCHAR(10) NOT NULL,
    descricao TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE B_Treinamento (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Treinamento VARCHAR(255) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE B_Instalacao (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Instalacao VARCHAR(255) NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE Brigada (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    DivisaoOcupacao_Id INT NOT NULL,
    Risco VARCHAR(50) NOT NULL,
    PFPAte2 VARCHAR(50),
    PFPAte4 VARCHAR(50),
    PFPAte6 VARCHAR(50),
    PFPAte8 VARCHAR(50),
    PFPAte10 VARCHAR(50),
    PFPAcima10 VARCHAR(50),
    Treinamento_Id INT NOT NULL,
    Instalacao_Id INT NOT NULL,
    Nota TEXT
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE CMAR (
    id INT AUTO_INCREMENT PRIMARY KEY,
    divisao_ocupacao_id INT NOT NULL,
    piso VARCHAR(50),
    parede_divisoria VARCHAR(50),
    teto_forro VARCHAR(50),
    fachada VARCHAR(50),
    notas_especificas TEXT
) DEFAULT CHARSET = utf8mb4;

-- A loja lê o token pela terceira coluna (valor) da linha cujo tipo é 'AccessToken'.
CREATE TABLE credenciais (
    id INT AUTO_INCREMENT PRIMARY KEY,
    tipo VARCHAR(50) NOT NULL,
    valor TEXT NOT NULL
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE produtos (
    id_produto INT AUTO_INCREMENT PRIMARY KEY,
    nome_produto VARCHAR(255) NOT NULL,
    preco DECIMAL(10, 2) NOT NULL,
    categoria VARCHAR(100),
    link_download TEXT
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE compras (
    id_compra INT AUTO_INCREMENT PRIMARY KEY,
    id_usuario INT NOT NULL,
    id_produto INT NOT NULL,
    quantidade INT NOT NULL,
    valor_total DECIMAL(10, 2) NOT NULL,
    data_compra DATETIME NOT NULL,
    payment_id BIGINT NOT NULL DEFAULT 0,
    payment_status VARCHAR(50),
    payment_url TEXT
) DEFAULT CHARSET = utf8mb4;
